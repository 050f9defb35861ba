using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Utils
{

    public static void CreateNewScriptableObject<T>() where T : ScriptableObject, new()
    {
#if UNITY_EDITOR
        T asset = ScriptableObject.CreateInstance<T>();

        UnityEditor.ProjectWindowUtil.CreateAsset(asset, "New " + typeof(T).Name + ".asset");
#endif
    }

    public static Mesh BuildQuad(Vector3 normal)
    {
        // Build the vertices

        List<Vector3> vertices = new List<Vector3>(6);
        {
            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(0, 0, 1));
            vertices.Add(new Vector3(1, 0, 1));
            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(1, 0, 1));
            vertices.Add(new Vector3(1, 0, 0));
        }

        List<Vector3> normals = new List<Vector3>(6);
        {
            Vector3 n = normal.normalized;
            normals.Add(n);
            normals.Add(n);
            normals.Add(n);
            normals.Add(n);
            normals.Add(n);
            normals.Add(n);
        }

        // Build the uv

        List<Vector2> uvs = new List<Vector2>(6);
        {
            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(0, 1));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(1, 0));
        }

        // Build the indices

        List<int> indices = new List<int>(6);
        {
            indices.Add(0);
            indices.Add(1);
            indices.Add(2);
            indices.Add(3);
            indices.Add(4);
            indices.Add(5);
        }

        // Build the Mesh

        Mesh mesh = new Mesh();
        {
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = indices.ToArray();
        }
        return mesh;
    }


    /// <summary>
    /// Pass in an array of floats and you'll get a randomly selected index to match with it.
    /// </summary>
    /// <param name="weights">Arrays of floats that define how likely that index is to be selected.
    /// </param>
    /// <returns>a valid index into the passed in weights array.</returns>
    public static int RandomizeWeightTable(float[] weights)
    {
        float total = 0;
        for (int i = 0; i < weights.Length; ++i)
        {
            total += weights[i];
        }

        float randomWeight = UnityEngine.Random.Range(0.0f, total);
        float current = 0;

        for (int i = 0; i < weights.Length; ++i)
        {
            current += weights[i];
            if (current >= randomWeight)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Use in cases where you want to check if a gameObject is null.  Gets around the fact that
    /// Unity's == operator is overridden
    /// </summary>
    /// <param name="o">the gameObject to test nullness on</param>
    /// <returns>true if null.</returns>
    public static bool IsGameObjectNull(GameObject o)
    {

        // No need to check ReferenceEquals as gameObject implements UnityEngineObject which overrides
        // the == and thus can override null
        return (o == null);
    }

    /// <summary>
    /// This is an extremely useful debug utility function for drawing the viewing frustum.
    /// </summary>
    /// <param name="cam">Camera to visualize the viewing frustum</param>
    public static void DebugDrawCameraFrustum(Camera cam)
    {
        Vector3 v3LeftBottomNear = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.nearClipPlane));
        Vector3 v3LeftTopNear = cam.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, cam.nearClipPlane));
        Vector3 v3RightTopNear = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, cam.nearClipPlane));
        Vector3 v3RightBottomNear = cam.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, cam.nearClipPlane));

        Vector3 v3LeftBottomFar = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.farClipPlane));
        Vector3 v3LeftTopFar = cam.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, cam.farClipPlane));
        Vector3 v3RightTopFar = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, cam.farClipPlane));
        Vector3 v3RightBottomFar = cam.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, cam.farClipPlane));

        Debug.DrawLine(v3LeftBottomNear, v3LeftTopNear, Color.yellow);
        Debug.DrawLine(v3LeftTopNear, v3RightTopNear, Color.yellow);
        Debug.DrawLine(v3RightTopNear, v3RightBottomNear, Color.yellow);
        Debug.DrawLine(v3RightBottomNear, v3LeftBottomNear, Color.yellow);

        Debug.DrawLine(v3LeftBottomFar, v3LeftTopFar, Color.yellow);
        Debug.DrawLine(v3LeftTopFar, v3RightTopFar, Color.yellow);
        Debug.DrawLine(v3RightTopFar, v3RightBottomFar, Color.yellow);
        Debug.DrawLine(v3RightBottomFar, v3LeftBottomFar, Color.yellow);

        Debug.DrawLine(v3LeftBottomNear, v3LeftBottomFar, Color.yellow);
        Debug.DrawLine(v3LeftTopNear, v3LeftTopFar, Color.yellow);
        Debug.DrawLine(v3RightTopNear, v3RightTopFar, Color.yellow);
        Debug.DrawLine(v3RightBottomNear, v3RightBottomFar, Color.yellow);
    }

    /// <summary>
    /// This is an extremely useful debug utility function for drawing the viewing frustum.
    /// </summary>
    /// <param name="cam">Camera to visualize the viewing frustum</param>
    public static void GizmosDrawCameraFrustum(Camera cam)
    {
        Vector3 v3LeftBottomNear = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.nearClipPlane));
        Vector3 v3LeftTopNear = cam.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, cam.nearClipPlane));
        Vector3 v3RightTopNear = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, cam.nearClipPlane));
        Vector3 v3RightBottomNear = cam.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, cam.nearClipPlane));

        Vector3 v3LeftBottomFar = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.farClipPlane));
        Vector3 v3LeftTopFar = cam.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, cam.farClipPlane));
        Vector3 v3RightTopFar = cam.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, cam.farClipPlane));
        Vector3 v3RightBottomFar = cam.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, cam.farClipPlane));

        Gizmos.DrawLine(v3LeftBottomNear, v3LeftTopNear);
        Gizmos.DrawLine(v3LeftTopNear, v3RightTopNear);
        Gizmos.DrawLine(v3RightTopNear, v3RightBottomNear);
        Gizmos.DrawLine(v3RightBottomNear, v3LeftBottomNear);

        Gizmos.DrawLine(v3LeftBottomFar, v3LeftTopFar);
        Gizmos.DrawLine(v3LeftTopFar, v3RightTopFar);
        Gizmos.DrawLine(v3RightTopFar, v3RightBottomFar);
        Gizmos.DrawLine(v3RightBottomFar, v3LeftBottomFar);

        Gizmos.DrawLine(v3LeftBottomNear, v3LeftBottomFar);
        Gizmos.DrawLine(v3LeftTopNear, v3LeftTopFar);
        Gizmos.DrawLine(v3RightTopNear, v3RightTopFar);
        Gizmos.DrawLine(v3RightBottomNear, v3RightBottomFar);
    }
}

// Plain stand-in of the engine's physics, rendering, animation and audio components and assets that src/ calls.
// No rendering, sound or collision detection happens here; Rigidbody integrates its own motion, contacts come from the Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezeAll = 126
    }

    /// <summary>Moves its object by its own velocity each physics step (EngineLoop calls Simulate). No gravity, no collisions.</summary>
    public class Rigidbody : Component
    {
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;
        /// <summary>World velocity in units per second; angularVelocity in radians per second about a world axis.</summary>
        [NonSerialized] public Vector3 velocity, angularVelocity;
        [NonSerialized] Vector3 m_Acceleration, m_VelocityChange;
        [NonSerialized] Vector3? m_MoveTo;
        [NonSerialized] Quaternion? m_RotateTo;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>Accumulated until the next physics step, as the engine does: Force and Acceleration act over the step,
        /// Impulse at once; Force and Impulse are divided by the mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / mass; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / mass; break;
            }
        }

        /// <summary>Takes effect at the next physics step.</summary>
        public void MovePosition(Vector3 position) { m_MoveTo = position; }
        public void MoveRotation(Quaternion rotation) { m_RotateTo = rotation; }

        internal void Simulate(float dt)
        {
            if (m_MoveTo.HasValue) { transform.position = m_MoveTo.Value; m_MoveTo = null; }
            if (m_RotateTo.HasValue) { transform.rotation = m_RotateTo.Value; m_RotateTo = null; }
            Vector3 acceleration = m_Acceleration, change = m_VelocityChange;
            m_Acceleration = m_VelocityChange = Vector3.zero;
            if (isKinematic) return;

            velocity = Freeze((velocity + acceleration * dt + change) * Mathf.Clamp01(1f - drag * dt), 2);
            angularVelocity = Freeze(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), 16);
            transform.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
        }

        // Zeroes the components whose freeze flags (x flag, then its y and z flags) are set.
        Vector3 Freeze(Vector3 v, int xFlag)
        {
            int c = (int)constraints;
            return new Vector3((c & xFlag) != 0 ? 0f : v.x, (c & xFlag * 2) != 0 ? 0f : v.y, (c & xFlag * 4) != 0 ? 0f : v.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        /// <summary>The Rigidbody on this object or the nearest parent that has one; null if none.</summary>
        public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    /// <summary>Made by the Host for OnCollisionEnter/Stay/Exit: the other collider and the relative velocity of the two bodies.</summary>
    public class Collision
    {
        public Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }
        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class HingeJoint : Component { }

    public class Mesh : Object
    {
        // Arrays are copied in and out, as the engine does, so a clone may share them.
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector4[] m_Tangents = new Vector4[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds;

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        /// <summary>Setting the vertices recalculates the bounds, as in the engine.</summary>
        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Tangents = new Vector4[0]; m_Triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 p in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { public int width, height; }
    public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
    public class RenderTexture : Texture
    {
        public bool isCubemap;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
    /// <summary>Nothing is drawn: Blit copies no pixels.</summary>
    public static class Graphics { public static void Blit(Texture source, RenderTexture dest) { } }
    public class Sprite : Object { }

    /// <summary>Holds named colours and textures; "_Color" (white at first) is its main colour.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { name = shader == null ? "" : shader.name; m_Colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }
        internal override Object CloneAsset() { return new Material(this); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : new Color(0f, 0f, 0f, 0f); }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_Materials = new Material[0];
        [NonSerialized] Material m_Instance;

        /// <summary>The first material, copied for this renderer on first use (and again after sharedMaterial is set).</summary>
        public Material material
        {
            get
            {
                Material m = sharedMaterial;
                if (m == null || ReferenceEquals(m, m_Instance)) return m;
                m = new Material(m);
                m.name += " (Instance)";
                sharedMaterial = m;
                return m_Instance = m;
            }
        }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                Material[] a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                a[0] = value;
                m_Materials = a;
            }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get { return m_Positions.Length; } set { Vector3[] a = new Vector3[value]; Array.Copy(m_Positions, a, Math.Min(value, m_Positions.Length)); m_Positions = a; } }
        /// <summary>Sets up to positionCount points; positionCount itself is not changed.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Vector3[] a = (Vector3[])m_Positions.Clone();
            Array.Copy(positions, a, Math.Min(a.Length, positions.Length));
            m_Positions = a;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Light : Behaviour { }
    public class AudioListener : Behaviour { }

    /// <summary>Render draws nothing.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Matrix4x4 worldToCameraMatrix { get; set; }
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        public void Render() { }
        /// <summary>Only a cube map render texture can take the six faces.</summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return cubemap != null && cubemap.isCubemap; }

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera (perspective).</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Transform t = transform;
            return t.position + t.forward * position.z + t.right * ((2f * position.x - 1f) * halfHeight * aspect)
                + t.up * ((2f * position.y - 1f) * halfHeight);
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnUserBounds }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        internal float m_TargetWeight, m_FadeSpeed;
        public string name;
        public float time, speed = 1f, weight;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;
        public float length { get { return m_Clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        /// <summary>No poses are sampled by this stand-in, so a mixing transform changes nothing.</summary>
        public void AddMixingTransform(Transform mix, bool recursive) { }
    }

    /// <summary>Keeps an AnimationState per named clip and advances the enabled ones every frame (time, weight fades);
    /// no poses are sampled. The Host hands it clips through AddClip.</summary>
    public class Animation : MonoBehaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public AnimationCullingType cullingType;
        AnimationClip[] m_Clips = new AnimationClip[0];
        string[] m_ClipNames = new string[0];
        [NonSerialized] List<AnimationState> m_States;
        [NonSerialized] List<int> m_SyncedLayers = new List<int>();

        // Built from the clip list on first use, so a copy of this component gets states of its own.
        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                for (int i = 0; i < m_Clips.Length; i++) m_States.Add(new AnimationState { name = m_ClipNames[i], m_Clip = m_Clips[i], wrapMode = m_Clips[i].wrapMode });
                return m_States;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            List<AnimationState> states = States;
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, m_Clip = clip, wrapMode = clip.wrapMode });
            int n = m_Clips.Length;
            AnimationClip[] clips = new AnimationClip[n + 1];
            string[] names = new string[n + 1];
            Array.Copy(m_Clips, clips, n);
            Array.Copy(m_ClipNames, names, n);
            clips[n] = clip;
            names[n] = newName;
            m_Clips = clips;
            m_ClipNames = names;
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
        public bool isPlaying { get { return States.Exists(s => s.enabled); } }

        /// <summary>Plays the default clip, stopping the others of its layer; a playing state keeps its time.</summary>
        public bool Play()
        {
            if (clip == null) return false;
            AnimationState state = States.Find(s => s.m_Clip == clip);
            if (state == null) { AddClip(clip, clip.name); state = this[clip.name]; }
            foreach (AnimationState s in States) if (s != state && s.layer == state.layer) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            state.weight = state.m_TargetWeight = 1f;
            return true;
        }

        public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

        /// <summary>Fades the state's weight to targetWeight over fadeLength seconds; the state plays meanwhile.</summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
            s.enabled = true;
            s.m_TargetWeight = targetWeight;
            s.m_FadeSpeed = fadeLength > 0f ? Math.Abs(targetWeight - s.weight) / fadeLength : float.MaxValue;
        }

        /// <summary>States of a synced layer advance together, at their weighted mean normalized speed.</summary>
        public void SyncLayer(int layer) { if (!m_SyncedLayers.Contains(layer)) m_SyncedLayers.Add(layer); }

        void Start() { if (playAutomatically) Play(); }

        void Update()
        {
            float dt = Time.deltaTime;
            List<AnimationState> states = States;
            foreach (int layer in m_SyncedLayers)
            {
                float weights = 0f, speeds = 0f;
                foreach (AnimationState s in states)
                    if (s.enabled && s.layer == layer && s.length > 0f) { weights += s.weight; speeds += s.weight * s.speed / s.length; }
                if (weights > 0f) foreach (AnimationState s in states) if (s.enabled && s.layer == layer) s.normalizedTime += speeds / weights * dt;
            }
            foreach (AnimationState s in states)
            {
                s.weight = Mathf.MoveTowards(s.weight, s.m_TargetWeight, s.m_FadeSpeed * dt);
                if (!s.enabled) continue;
                if (!m_SyncedLayers.Contains(s.layer)) s.time += s.speed * dt;
                // Once (and Default) stops at the end and rewinds; the other modes let time run on.
                if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && s.time >= s.length) { s.enabled = false; s.time = 0f; }
            }
        }
    }

    public class AudioClip : Object { public float length; }

    /// <summary>Plays nothing; a one-shot clip counts as playing for its length.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] float m_OneShotEnd;

        public bool isPlaying { get { return Time.time < m_OneShotEnd; } }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length);
        }
    }
}

/*
 * Builds a flat grid mesh m_Dimensions units in size, tilted by m_Angle about the X or Z axis, and
 * shares it between the MeshFilter and MeshCollider. Awake gives each instance its own mesh and
 * records the current settings. Update also runs in the editor; it rebuilds through UpdateMesh2
 * only when IsDirty sees a changed setting, and never in play mode. OnDestroy releases the mesh.
 * calculateMeshTangents applies the same tangent computation to any existing mesh.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent( typeof(MeshFilter) )]
[RequireComponent( typeof(MeshRenderer) )]
[RequireComponent( typeof(MeshCollider) )]
public class LevelModule : MonoBehaviour
{
	/// <summary>
	/// The axis that the plane is tilted about by m_Angle degrees.
	/// </summary>
	public enum EOrientation : int
	{
		X,
		Z
	}

	public Vector2 m_Dimensions;
	public float m_Angle;
	public EOrientation m_Orientation;

	/// <summary>
	/// The values seen on the last IsDirty call. They start at their defaults, so the call in Awake
	/// records the serialized settings.
	/// </summary>
	private Vector2 m_PreviousDimensions;
	private float m_PreviousAngle;
	private EOrientation m_PreviousOrientation;

	public Mesh m_Mesh;
	private MeshFilter mf;
	private MeshCollider mc;
	/// <summary>
	/// Cleared in Awake when playing, so geometry is rebuilt only while editing.
	/// </summary>
	private bool m_UpdateGeometry = true;

	void Awake()
	{
		if ( Application.isPlaying )
		{
			m_UpdateGeometry = false;
		}

		if ( m_Mesh != null )
		{
			// Copies the assigned mesh so that rebuilds change this instance's own mesh rather
			// than the shared asset.
			m_Mesh = Mesh.Instantiate( m_Mesh );
		}

		if ( m_Mesh == null )
		{
			m_Mesh = new Mesh();
		}

		// The uint cast prints a negative instance ID as a large positive number.
		m_Mesh.name = "Mesh_" + (uint) m_Mesh.GetInstanceID();

		mf = GetComponent<MeshFilter>();
		mf.sharedMesh = m_Mesh;
		mc = GetComponent<MeshCollider>();
		mc.sharedMesh = m_Mesh;

		// Called for its side effect: it stores the current settings as the previous ones, so
		// Update does not rebuild until a setting is edited.
		IsDirty();
	}

	void OnEnable()
	{
	}

	void Start()
	{
	}

	void Update()
	{
		if ( m_Mesh == null )
		{
			return;
		}

		if ( m_UpdateGeometry == false )
		{
			return;
		}

		if ( IsDirty() )
		{
			UpdateMesh2();
		}
	}

	void LateUpdate()
	{
	}

	void OnGUI()
	{
	}

	void OnDestroy()
	{
		if ( m_Mesh != null )
		{
			// Destroy is not permitted outside play mode, so in the editor the mesh is destroyed
			// immediately.
			if ( Application.isEditor )
			{
				DestroyImmediate( m_Mesh );
			}
			else
			{
				Destroy( m_Mesh );
			}
		}
	}

	/// <summary>
	/// Compares each setting with its stored copy and updates the copy, so each change is reported
	/// once. For example, after m_Angle goes from 0 to 15, the next call returns true and the one
	/// after returns false.
	/// </summary>
	private bool IsDirty()
	{
		bool dirty = false;

		if ( m_Angle != m_PreviousAngle )
		{
			m_PreviousAngle = m_Angle;
			dirty = true;
		}

		if ( m_Orientation != m_PreviousOrientation )
		{
			m_PreviousOrientation = m_Orientation;
			dirty = true;
		}

		if ( m_Dimensions != m_PreviousDimensions )
		{
			m_PreviousDimensions = m_Dimensions;
			dirty = true;
		}

		return ( dirty );
	}

	void UpdateMesh()
	{

	}

	void UpdateMesh2()
	{
		// Both components are detached during the rebuild and reassigned at the end so they pick
		// up the new data.
		mc.sharedMesh = null;
		mf.sharedMesh = null;

		// Stays identity for any orientation other than X or Z, which leaves the plane flat.
		Quaternion q = Quaternion.identity;

		if ( m_Orientation == EOrientation.X )
		{
			q = Quaternion.Euler( m_Angle, 0, 0 );
		}
		else if ( m_Orientation == EOrientation.Z )
		{
			q = Quaternion.Euler( 0, 0, m_Angle );
		}

		// The sign of each dimension picks the direction the grid grows in and the magnitude gives
		// its size. Mathf.Sign returns 1 for zero.
		float width = Mathf.Abs( m_Dimensions.x );
		float height = Mathf.Abs( m_Dimensions.y );
		
		float widthDir = Mathf.Sign( m_Dimensions.x );
		float heightDir = Mathf.Sign( m_Dimensions.y );
		
		// Cell counts round up, so a partial last cell is kept. For example, dimensions (2.5, -1)
		// give wC 3 and hC 1, which means 8 vertices and 6 triangles.
		int wC = Mathf.CeilToInt( width );
		int hC = Mathf.CeilToInt( height );
		
		int vertCount = ( wC + 1 ) * ( hC + 1 );
		int triCount = wC * hC * 2;
		
		Vector3[] vertices = new Vector3[ vertCount ];
		Vector2[] uvs = new Vector2[ vertCount ];
		Vector3[] normals = new Vector3[ vertCount ];
		Vector4[] tangents = new Vector4[ vertCount ];
		int[] triangles = new int[ triCount * 3 ];
		
		int index = 0;
		
		for ( int row = 0; row <= hC; row += 1 )
		{
			for ( int column = 0; column <= wC; column += 1 )
			{
				// The last column or row is clamped to the exact size. With a width of 2.5, column
				// 3 sits at 2.5, which makes the last cell half as wide.
				float xD = column;
				float xP = widthDir * ( xD > width ? width : xD );
				
				float yD = row;
				float yP = heightDir * ( yD > height ? height : yD );
				
				// Vertices are built in the XZ plane and then rotated. UVs use the unrotated
				// position, so there is one texture unit per unit of size.
				vertices[ index ] = q * new Vector3( xP, 0, yP );
				
				uvs[ index ] = new Vector2( xP, yP );
				normals[ index ] = Vector3.up;
				
				index++;
			}
		}
		
		// A negative size along exactly one axis mirrors the grid and reverses its winding, so the
		// second and third indices below are swapped to keep the faces oriented the same way. For
		// (2.5, -1) this is true.
		bool mirrored = ( ( widthDir < 0.0f ) ^ ( heightDir < 0.0f ) );
		
		index = 0;
		
		for ( int row = 0; row < hC; row += 1 )
		{
			for ( int column = 0; column < wC; column += 1 )
			{
				// The index of the cell's first-corner vertex. Adding 1 gives the next column,
				// wC+1 the next row and wC+2 the diagonal corner.
				int vIndex = ( row * ( wC + 1 ) ) + column;
				
				triangles[ index ] = vIndex;
				triangles[ index + 1 ] = vIndex + ( mirrored ? 1 : ( wC + 1 ) );
				triangles[ index + 2 ] = vIndex + ( wC + 2 );
				
				triangles[ index + 3 ] = vIndex;
				triangles[ index + 4 ] = vIndex + ( wC + 2 );
				triangles[ index + 5 ] = vIndex + ( mirrored ? ( wC + 1 ) : 1 );
				
				index = index + 6;
			}
		}
		
		// For each vertex, tan1 and tan2 sum the directions in which U and V increase across each
		// triangle that uses it.
		Vector3[] tan1 = new Vector3[vertCount];
		Vector3[] tan2 = new Vector3[vertCount];
		
		for( int i = 0; i < triCount * 3; i += 3 )
		{
			int i1 = triangles[i];
			int i2 = triangles[i+1];
			int i3 = triangles[i+2];
			
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];
			
			Vector2 w1 = uvs[i1];
			Vector2 w2 = uvs[i2];
			Vector2 w3 = uvs[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// r is the inverse determinant of the triangle's UV edges, which lets sdir and tdir
			// express the U and V directions in mesh space.
			float r = 1.0f / ( s1 * t2 - s2 * t1);
			
			Vector3 sdir = new Vector3( ( t2 * x1 - t1 * x2 ) * r, ( t2 * y1 - t1 * y2 ) * r, ( t2 * z1 - t1 * z2 ) * r );
			Vector3 tdir = new Vector3( ( s1 * x2 - s2 * x1 ) * r, ( s1 * y2 - s2 * y1 ) * r, ( s1 * z2 - s2 * z1 ) * r );
			
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}

		for ( int i = 0; i < vertCount; i++ )
		{
			Vector3 n = normals[i];
			Vector3 t = tan1[i];
			
			// Makes the tangent unit length and perpendicular to the normal. w is -1 when the
			// accumulated V direction points against normal × tangent, and 1 otherwise.
			Vector3.OrthoNormalize( ref n, ref t );
			
			float w = ( Vector3.Dot( Vector3.Cross( n, t ), tan2[i] ) < 0.0f ) ? -1.0f : 1.0f;
			
			tangents[i] = new Vector4( t.x, t.y, t.z, w );
		}
		

		// Clearing first lets arrays of a new length be assigned without clashing with the old
		// triangle indices.
		m_Mesh.Clear();
		
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvs;
		m_Mesh.normals = normals;
		m_Mesh.tangents = tangents;
		m_Mesh.triangles = triangles;
		
		m_Mesh.RecalculateBounds();
		
		mc.sharedMesh = m_Mesh;
		mf.sharedMesh = m_Mesh;
	}

	/// <summary>
	/// Computes tangents for an existing mesh using the same per-triangle accumulation and
	/// orthonormalization as UpdateMesh2, then writes them back. The mesh needs UVs and normals for
	/// every vertex.
	/// </summary>
	public static void calculateMeshTangents( Mesh mesh )
	{
		int[]		triangles = mesh.triangles;
		Vector3[]	vertices = mesh.vertices;
		Vector2[]	uv = mesh.uv;
		Vector3[]	normals = mesh.normals;
		
		int triangleCount = triangles.Length;
		int vertexCount = vertices.Length;

		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];

		Vector4[] tangents = new Vector4[vertexCount];
		
		// triangleCount is the number of indices, three per triangle, which is why a steps by 3.
		for ( long a = 0; a < triangleCount; a += 3 )
		{
			long i1 = triangles[a + 0];
			long i2 = triangles[a + 1];
			long i3 = triangles[a + 2];
			
			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];
			
			Vector2 w1 = uv[i1];
			Vector2 w2 = uv[i2];
			Vector2 w3 = uv[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			float r = 1.0f / ( s1 * t2 - s2 * t1 );

			Vector3 sdir = new Vector3( ( t2 * x1 - t1 * x2 ) * r, ( t2 * y1 - t1 * y2 ) * r, ( t2 * z1 - t1 * z2 ) * r );
			Vector3 tdir = new Vector3( ( s1 * x2 - s2 * x1 ) * r, ( s1 * y2 - s2 * y1 ) * r, ( s1 * z2 - s2 * z1 ) * r );
			
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}
		
		for ( long a = 0; a < vertexCount; ++a )
		{
			Vector3 n = normals[a];
			Vector3 t = tan1[a];
			
			Vector3.OrthoNormalize( ref n, ref t );
			
			tangents[a].x = t.x;
			tangents[a].y = t.y;
			tangents[a].z = t.z;
			
			tangents[a].w = ( Vector3.Dot( Vector3.Cross( n, t ), tan2[a] ) < 0.0f ) ? -1.0f : 1.0f;
		}
		
		mesh.tangents = tangents;
	}
}

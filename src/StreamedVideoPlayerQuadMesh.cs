using UnityEngine;

/// <summary>
/// Builds a single unit quad centred on the origin in the XY plane, so the transform scale sets its
/// size.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class StreamedVideoPlayerQuadMesh : MonoBehaviour {

	private static Vector3[] m_quadVertices = new Vector3[] {
		new Vector3(-0.5f, -0.5f, 0.0f), // 0
		new Vector3(-0.5f,  0.5f, 0.0f), // 1
		new Vector3( 0.5f, -0.5f, 0.0f), // 2
		new Vector3( 0.5f, 0.5f, 0.0f)  // 3
	};
	
	private static Color32[] m_quadColours = new Color32[] {
		Color.white,
		Color.white,
		Color.white,
		Color.white
	};

	private static Vector2[] m_standardQuadUVs = new Vector2[] {
		new Vector2(0.0f, 0.0f),
		new Vector2(0.0f, 1.0f),
		new Vector2(1.0f, 0.0f), 
		new Vector2(1.0f, 1.0f)
	};

	// In WebGL:
	// Y axis is flipped and is in the range 1-0.

	private static Vector2[] m_webGLQuadUVs = new Vector2[] {
		new Vector2(0.0f, 1.0f),
		new Vector2(0.0f, 0.0f),
		new Vector2(1.0f, 1.0f), 
		new Vector2(1.0f, 0.0f)
	};

	/// <summary>
	/// Two triangles sharing the 1-2 diagonal: (0,1,2) and (1,3,2).
	/// </summary>
	private static int[] m_quadIndices = new int[] { 
		0, 
		1, 
		2,
		
		1, 
		3, 
		2
	};

	private Mesh m_mesh = null;

	public void Awake() {
		BuildMesh();
	}



	/// <summary>
	/// Runs at most once; later calls return early because the mesh already exists.
	/// </summary>
	public void BuildMesh() {
		// if we have already built the mesh return
		if(m_mesh)
			return;
		
		// create our new mesh
		m_mesh = new Mesh();
		
		// grab a ptr to the mesh filter 
		MeshFilter filter = this.gameObject.GetComponent<MeshFilter>() as MeshFilter;
		
		if(!filter) 
			filter = this.gameObject.AddComponent<MeshFilter>() as MeshFilter;
		
		// assign our new mesh to the mesh filter
		filter.mesh = m_mesh;

		// update the mesh data
		m_mesh.vertices  = m_quadVertices;
		// WebGL gets the V-flipped UV set so the streamed frame is not shown upside down.
		if( Application.platform == RuntimePlatform.WebGLPlayer ) {
			m_mesh.uv        = m_webGLQuadUVs;
		} else {
			m_mesh.uv        = m_standardQuadUVs;
		}
		m_mesh.triangles = m_quadIndices;
		m_mesh.colors32  = m_quadColours;
	}
}

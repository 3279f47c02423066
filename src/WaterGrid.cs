/*
 * Renders a flat grid of (m_xRes+1)×(m_yRes+1) vertices whose alpha shows a water level per
 * vertex. AddWater fills the nearest vertex, opens a four-second spreading window and enables the
 * component. Update spreads water from inner vertices to their four neighbours while that window
 * lasts, decays every level and writes the alpha. It turns off the renderer and the component once
 * all alpha is zero.
 */
using UnityEngine;

[RequireComponent( typeof(MeshFilter))]
[RequireComponent( typeof(MeshRenderer))]
public class WaterGrid : Base {

	public int     m_xRes = 3;
	public int	   m_yRes = 3;
	public Vector2 m_size;

	private Mesh	m_mesh;
	private MeshRenderer m_meshRenderer;
	
	private Vector3[] 	m_vertexPosition;
	private Vector2[]	m_textureCoordiate;
	private int[]		m_indices;
	private Color32[]	m_vertexColor;	
	
	private float[]		m_waterLevel;
	private int			m_numWaterCells;
	
	private float		m_timeSinceWaterAdded = 0.0f;
	private float		m_timeSinceWaterAddedDuration = 0.0f;
	
	private bool		m_isActive = false;
	
	public override void Awake() {
		base.Awake();

		if(m_waterLevel == null) {
			// There is one level per grid vertex: a 3×3 grid has 16 entries, the same as the
			// vertex arrays.
			m_numWaterCells = (m_xRes + 1) * (m_yRes + 1);
			m_waterLevel = new float [ m_numWaterCells ];
			for( int i = 0; i < m_numWaterCells; i++ ) {
				m_waterLevel[i] = 0.0f;
			}
		}

		if( m_mesh == null ) {
			m_mesh = new Mesh();
			MeshFilter mf = gameObject.GetComponent<MeshFilter>();
			mf.mesh = m_mesh;
		}
		
		if( m_meshRenderer == null ) {
			m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
		}
		
		BuildMesh();
	}
	public override void Start() {
	}
		
	public override void OnDestroy() {
		base.OnDestroy();
		
		if( m_mesh != null ) {
			MeshFilter mf = gameObject.GetComponent<MeshFilter>();
			mf.mesh = null;
		
			Destroy( m_mesh );
			m_mesh = null;
		}
		
		if( m_meshRenderer != null ) {
			// Reading materials gives the renderer's own material instances, and these are
			// destroyed along with the component.
			for( int i = 0; i < m_meshRenderer.materials.Length; i++ ) {
				Destroy( m_meshRenderer.materials[i] );
			}
		
			m_meshRenderer = null;
		}
	}
	
	private void BuildMesh() {
		
		if( m_mesh == null ) {
			m_mesh = new Mesh();
			MeshFilter mf = gameObject.GetComponent<MeshFilter>();
			mf.mesh = m_mesh;
		}
		
		if( m_meshRenderer == null ) {
			m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
		}
	
		if( m_vertexPosition == null )
		{
			int num = (m_xRes + 1 ) * ( m_yRes + 1);
			
			m_vertexPosition	= new Vector3[ num ];
			m_textureCoordiate	= new Vector2[ num ];
			m_vertexColor		= new Color32[ num ];
			
			int ctr = 0;
			// Vertices run row by row from (-size.x/2, -size.y/2) in steps of size/res: with a
			// size of 6 and a resolution of 3, x takes -3, -1, 1 and 3. UVs run from 0 to 1 in the
			// same way.
			float x = -(m_size.x / 2.0f);
			float z = -(m_size.y / 2.0f);
			float xStep = m_size.x / m_xRes;
			float zStep = m_size.y / m_yRes;
			
			float texU = 0.0f;
			float texV = 0.0f;
			float texUStep = 1.0f / m_xRes;
			float texVStep = 1.0f / m_yRes;
			
			
			for(int j = 0; j <= m_yRes; j++)
			{
				x = -(m_size.x / 2.0f);
				for(int i = 0; i <= m_xRes; i++)
				{
					m_vertexPosition[ctr].x = x;			// X
					m_vertexPosition[ctr].y = 0.0f;			// Y
					m_vertexPosition[ctr].z = z;			// Z
					
					m_textureCoordiate[ctr].x = texU;
					m_textureCoordiate[ctr].y = texV;
					
					m_vertexColor[ctr] = new Color32(111, 223, 244, 0);
					
					x += xStep;
					texU += texUStep;
					ctr++;
				}
				z += zStep;
				texV += texVStep;
			}
			
			int numIndices = num * 3 * 2;
			m_indices = new int[ numIndices ];
			
			int index = 0;
			int vLocation = 0;
			for(int j = 0; j < m_yRes; j++)
			{
				for(int i = 0; i < m_xRes; i++)
				{
					// Each cell gives two triangles: with m_xRes at 3, cell 0 gives (0,4,1) and
					// (1,4,5).
					m_indices[index] = vLocation;
					m_indices[index+2] = vLocation + 1;
					m_indices[index+1] = vLocation + (m_xRes + 1 );
					
					index += 3;
					
					m_indices[index] = vLocation + 1;
					m_indices[index+2] = vLocation + (m_xRes + 1 ) + 1;
					m_indices[index+1] = vLocation + (m_xRes + 1 );
					
					index += 3;
					vLocation++;
				}
				
				// The last vertex of each row starts no cell, so it is skipped here.
				vLocation++;
			}
			
			m_mesh.vertices = m_vertexPosition;
			m_mesh.uv = m_textureCoordiate;
			m_mesh.triangles = m_indices;
			m_mesh.colors32 = m_vertexColor;
			m_mesh.RecalculateBounds();
		}
	}
	
	public void Update() {
		
		if(m_isActive ) {
			int w = (m_xRes + 1);
			int offset_0 = -(m_xRes + 1 );
			int offset_1 = -1;
			int offset_2 = 1;
			int offset_3 = (m_xRes + 1);
			float speed = Time.deltaTime * 2.0f;
			
			m_timeSinceWaterAdded -= Time.deltaTime;
			
			if(m_timeSinceWaterAdded < 0.0f) {
				m_timeSinceWaterAdded = 0.0f;
			}
			
			// The amount falls from 1 to 0 over the four seconds after AddWater, and spreading
			// happens only while it is above zero.
			float amount = Mathf.Clamp01(m_timeSinceWaterAdded / m_timeSinceWaterAddedDuration);
			
			float waterLevel;
			int index;
			float attenuation;
			// Starts at 1 and ends before m_yRes, so the four neighbours are always in range and
			// edge cells are never spread from.
			for(int j = 1; j < m_yRes; j++) {
				for(int i = 1; i < m_xRes; i++) {
					index = ((j*(m_xRes + 1 )) + i);
					waterLevel = m_waterLevel[index];
					if(amount > 0.0f) {
						// Each neighbour gains 0.9 × level × amount × 2 × deltaTime, which is 0.03
						// per frame at 60 fps at full strength. The array is changed in place, so
						// cells scanned later see water added earlier in the same frame.
						m_waterLevel[index + offset_0 ] += waterLevel * 0.9f * amount * speed;
						m_waterLevel[index + offset_1 ] += waterLevel * 0.9f * amount * speed;
						m_waterLevel[index + offset_2 ] += waterLevel * 0.9f * amount * speed;
						m_waterLevel[index + offset_3 ] += waterLevel * 0.9f * amount * speed;
					}
					if(waterLevel < 0.0f) {
						waterLevel = 0.0f;
					}
					if(waterLevel > 1.0f) {
						waterLevel = 1.0f;
					}
					
					m_waterLevel[index] = waterLevel;
				}
			}
			
			byte a;
			byte maxA = 0;
			for(int i = 0; i < m_numWaterCells; i++) {
				waterLevel = m_waterLevel[i];
				
				attenuation = Mathf.Clamp01(waterLevel);
				// Full water gives an alpha of 128; maxA tracks the highest value so the grid can
				// be switched off.
				a = (byte)(128.0f * attenuation);
				if(a > maxA) {
					maxA = a;
				}
				
				m_vertexColor[i].a = a;
				
				// Levels decay by 0.6 per second, so a full vertex with no inflow empties in about
				// 1.7 seconds.
				waterLevel -= (0.3f * speed);
				if(waterLevel < 0.0f) {
					waterLevel = 0.0f;
				}
				if(waterLevel > 1.0f) {
					waterLevel = 1.0f;
				}
				
				m_waterLevel[i] = waterLevel;
				
			}
			
			m_mesh.colors32 = m_vertexColor;
			
			//if water is so low it's considered invisible we might as well turn the mesh drawing off
			m_isActive = (maxA > 0);
		}
		// Disabling the component stops Update until AddWater enables it again.
		bool meshRendererEnabled = m_isActive;
		m_meshRenderer.enabled = meshRendererEnabled;
		this.enabled = meshRendererEnabled;
		
	}
	
	public void AddWater(Vector3 position) {
		
		Vector3 pos = position;
		pos.x += m_size.x / 2.0f;
		pos.z += m_size.y / 2.0f;
		
		// The position is taken relative to the grid corner and scaled to a vertex column: with a
		// size of 6 and a resolution of 3, x = 0 becomes 3 and then (int)(4 × 0.5) = 2.
		int x = (int)((m_xRes + 1 ) * Mathf.Clamp01(pos.x / m_size.x));
		int z = (int)((m_yRes + 1 ) * Mathf.Clamp01(pos.z / m_size.y));

		int index = (z * (m_xRes + 1 )) + x;
		
		// An index out of range is dropped, but the splash still starts.
		if(index >= 0 && index < m_waterLevel.Length) {
			m_waterLevel[index] = 1.0f;
		}
		
		InGameWorld.Instance.StartWaterGridSplashParticleSystem( transform.position + new Vector3(position.x, 0, position.z) );
		
		// Each call resets the spreading window to a full four seconds.
		m_timeSinceWaterAdded = m_timeSinceWaterAddedDuration = 4.0f;
		
		m_isActive = true;
		this.enabled = true;
	}
	
	public void StopWater() {
		InGameWorld.Instance.StopWaterGridSplashParticleSystem();
	}
}

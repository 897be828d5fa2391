/*
 * Builds a flat 1024 by 512 quad in code and gives it a background material, which is loaded by
 * name when none is assigned and cloned otherwise. Each unpaused frame it scrolls that material's
 * main texture offset, and OnPause only sets the flag that Update checks.
 */
using UnityEngine;

public class TitleBG : MonoBehaviour
{
	bool m_Paused;

	public Material m_BGMaterial;

	Mesh m_Mesh;
	MeshRenderer m_MeshRenderer;
	MeshFilter m_MeshFilter;

	public Color color = new Color( 0.0f, 0.0f, 0.0f, 0.8f );
	public int renderQueue = 3000;
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	Vector2 uvOffset = Vector2.zero;

	/// <summary>
	/// Quad size in mesh units; the vertices span half of it each way from the origin, so corners
	/// sit at x ±512 and y ±256.
	/// </summary>
	Vector2 m_TexSize = new Vector2( 1024.0f, 512.0f );
	public Vector2 TexSize { get { return m_TexSize; } }

	public void OnPause( bool pStatus )
	{
		if ( m_Paused != pStatus )
		{
			m_Paused = pStatus;
		}
	}

	// Use this for initialization
	void Start()
	{
		m_MeshFilter = gameObject.AddComponent< MeshFilter >();
		m_Mesh = m_MeshFilter.mesh;

		if ( m_BGMaterial == null )
		{
			RuntimeLoad.AsMaterial( "TitleBGMat", out m_BGMaterial, true );
		}
		else
		{
			// Instantiate works on a copy, so the render queue and scrolling offset set below do
			// not alter the assigned asset.
			m_BGMaterial = (Material) Instantiate( m_BGMaterial );
		}

		m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        m_MeshRenderer.material = m_BGMaterial;
		m_MeshRenderer.material.renderQueue = renderQueue;

		m_Mesh.Clear();
		m_Mesh.vertices = new Vector3[]
        {
            new Vector3( -m_TexSize.x * 0.5f, m_TexSize.y * 0.5f, 0.0f ),
            new Vector3( -m_TexSize.x * 0.5f, -m_TexSize.y * 0.5f, 0.0f ),
            new Vector3( m_TexSize.x * 0.5f, -m_TexSize.y * 0.5f, 0.0f ),
            new Vector3( m_TexSize.x * 0.5f, m_TexSize.y * 0.5f, 0.0f )
        };
		m_Mesh.uv = new Vector2[]{
			new Vector2( 0, 0 ),
			new Vector2( 0, -1 ),
			new Vector2( -1, -1 ),
			new Vector2( -1, 0 )
		};
		m_Mesh.normals = new Vector3[]{
			new Vector3( 0, 0, 1 ),
			new Vector3( 0, 0, 1 ),
			new Vector3( 0, 0, 1 ),
			new Vector3( 0, 0, 1 )
		};
		// Two triangles over corners 0-1-3 and 3-1-2 cover the whole quad.
		m_Mesh.triangles = new int[]{
			0, 1, 3,
			3, 1, 2
		};
    }
	
	// Update is called once per frame
	void Update()
	{
		if ( m_Paused )
		{
			return;
		}

		// The offset grows by rate times seconds, so the default rate of (1, 0) slides the texture
		// one full width per second.
		uvOffset += uvAnimationRate * Time.deltaTime;
		if ( renderer.enabled )
		{
			renderer.material.SetTextureOffset( "_MainTex", uvOffset );
		}
	}
}

using UnityEngine;

/// <summary>
/// The full-screen dimming quad behind popups and cut-scenes: a quad of one colour, size (the screen when zero), at depth zLayer,
/// drawn in renderQueue. Its mesh and renderer go with it.
/// </summary>
public class DimBlock : MonoBehaviour
{
	public Color color = new Color(0f, 0f, 0f, 0.3f);
	public Vector2 size = Vector2.zero;
	public float zLayer = 0f;
	public int renderQueue = 3000;

	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;

	void Start()
	{
		if (size == Vector2.zero)
		{
			size = GameManager.instance.ScreenSize;
		}
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, zLayer);

		float w = size.x * 0.5f;
		float h = size.y * 0.5f;
		Mesh mesh = new Mesh();
		mesh.name = "Dim Block";
		mesh.vertices = new Vector3[] { new Vector3(-w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f), new Vector3(w, -h, 0f) };
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
		mesh.colors = new Color[] { color, color, color, color };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

		m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		m_MeshFilter.sharedMesh = mesh;

		Material material = new Material(Shader.Find("LiftOff/Sprite/VertexColorBlend"));
		material.color = color;
		material.renderQueue = renderQueue;
		m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		m_MeshRenderer.castShadows = false;
		m_MeshRenderer.receiveShadows = false;
		m_MeshRenderer.sharedMaterial = material;
	}

	void OnDestroy()
	{
		if (m_MeshRenderer != null)
		{
			Destroy(m_MeshRenderer);
		}
		if (m_MeshFilter != null)
		{
			Destroy(m_MeshFilter);
		}
	}
}

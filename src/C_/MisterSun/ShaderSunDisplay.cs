/*
 * A frame-sliced variant of the vertex-color bake that merges each root in environments into one
 * mesh per material, then destroys the roots and itself. It groups mesh filters by shared
 * material, transforms vertices to world space and colors them from the angle toward this object
 * and from height against the water band. No colliders are copied: each root is replaced only by
 * its condensed render meshes. Each slice of vertex work is limited to 2 ms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShaderSunDisplay : MonoBehaviour 
{
	public Color lightColor = Color.white;
	public Color shadowColor = Color.black;
	public Color waterColor = Color.cyan;
	public GameObject[] environments;
	public Vector2 waterLevel;
	public AnimationCurve lightBalance;
	
	protected struct MeshMergeStruct
	{
		public List<Vector3> verts;
		public List<Vector3> norms;
		public List<int> tris;
		public List<Vector2> uvs;
		public List<Color> colors;
		public CType colliderType;
		public bool isTrigger;
		public int layer;
	}
	
	protected enum CType
	{
		NONE,
		SPHERE,
		CAPSULE,
		BOX,
		MESH
	}
	
	CType GetColliderType(GameObject obj)
	{
		if (obj.collider != null) return GetColliderType(obj.collider);
		return CType.NONE;
	}
	
	/// <summary>
	/// Matches exact types only, so a subclass of one of these colliders yields NONE.
	/// </summary>
	CType GetColliderType(Collider c)
	{
		if (c.GetType() == typeof(SphereCollider)) return CType.SPHERE;
		else if (c.GetType() == typeof(CapsuleCollider)) return CType.CAPSULE;
		else if (c.GetType() == typeof(BoxCollider)) return CType.BOX;
		else if (c.GetType() == typeof(MeshCollider)) return CType.MESH;
		else return CType.NONE;
	}

	public void BakeEnvironmentIncrementally()
	{
		StartCoroutine(DoBakeEnvironmentIncrementally());
	}
	
	/// <summary>
	/// environments must be non-null; null entries are skipped after a one-frame yield.
	/// </summary>
	IEnumerator DoBakeEnvironmentIncrementally()
	{
		for (int j = 0; j < environments.Length; ++j)
		{
			float start = Time.realtimeSinceStartup;
			int nVerts = 0;
			GameObject environment = environments[j];
			
			if (environment == null) {
				yield return null;
				continue;
			}
				
			Dictionary<Material, MeshMergeStruct> materialIndex = new Dictionary<Material, MeshMergeStruct>();
			MeshFilter[] meshFilter = environment.GetComponentsInChildren<MeshFilter>();
			foreach (MeshFilter mf in meshFilter)
			{
				if (mf.gameObject.renderer == null || mf.gameObject.renderer.sharedMaterial == null) continue;
				MeshMergeStruct merger;
				if (materialIndex.ContainsKey(mf.gameObject.renderer.sharedMaterial))
				{
					merger = materialIndex[mf.gameObject.renderer.sharedMaterial];
				}
				else
				{
					merger = new MeshMergeStruct();
					merger.verts = new List<Vector3>();
					merger.norms = new List<Vector3>();
					merger.tris = new List<int>();
					merger.uvs = new List<Vector2>();
					merger.colors = new List<Color>();
						
					// Only the layer is taken from the first mesh of each material; the collider
					// type and trigger flag keep their defaults.
					merger.layer = mf.gameObject.layer;
						
					materialIndex.Add(mf.gameObject.renderer.sharedMaterial, merger);
				}
	
				foreach (int index in mf.mesh.triangles)
				{				
					// Each index is offset by the number of vertices merged so far, before this
					// mesh's vertices are added.
					merger.tris.Add(merger.verts.Count + index);
				}
					
				Matrix4x4 transformer = mf.transform.localToWorldMatrix;
				nVerts += mf.mesh.vertexCount;
					
				float vLoadStart = Time.realtimeSinceStartup;
				bool reset = false;
				int i = 0;
				while (i < mf.mesh.vertexCount)
				{
					if (reset)
					{
						reset = false;
						vLoadStart = Time.realtimeSinceStartup;
					}
						
					Vector3 normal = Vector3.Normalize(transformer.MultiplyVector(mf.mesh.normals[i]));
					Vector3 vertex = transformer.MultiplyPoint3x4(mf.mesh.vertices[i]);
					float lightAmount = lightBalance.Evaluate(Vector3.Dot(normal, Vector3.Normalize(transform.position - vertex)));
					Color vertColor = Color.Lerp(shadowColor, lightColor, lightAmount);
					vertColor = Color.Lerp(waterColor, vertColor, (vertex.y-waterLevel.x) / (waterLevel.y - waterLevel.x));
						
					merger.norms.Add(normal);
					merger.verts.Add(vertex);
					merger.colors.Add(vertColor);
					merger.uvs.Add(mf.mesh.uv[i]);
						
					++i;
						
					// Yields once 0.002 s of vertex work has passed, a tenth of the other baker's
					// slice, so frames stay short but a bake needs more of them.
					if (Time.realtimeSinceStartup - vLoadStart > .002f)
					{
						reset = true;
						yield return null;
					}
				}
			}
				
			// make a new, empty object for our world
			GameObject newEnvironment = new GameObject();
			// Destroy is deferred to the end of the frame, and no yield separates it from the mesh
			// building below.
			newEnvironment.name = environment.name;
			newEnvironment.transform.parent = environment.transform.parent;
			
			// clear the memory for our original environment object
			Destroy(environment);
			
			// build condensed mesh objects for each of our materials
			foreach (KeyValuePair<Material, MeshMergeStruct> kvp in materialIndex)
			{
				GameObject go = new GameObject("Condensed " + kvp.Key.name);
				go.transform.parent = newEnvironment.transform;
				// Merged objects get the layer of their material's first mesh and receive no
				// collider.
				go.layer = kvp.Value.layer;
				
				Mesh m = new Mesh();
				m.name = "Condensed " + kvp.Key.name + " Mesh";
				m.vertices = kvp.Value.verts.ToArray();
				m.normals = kvp.Value.norms.ToArray();
				m.uv = kvp.Value.uvs.ToArray();
				m.triangles = kvp.Value.tris.ToArray();
				m.colors = kvp.Value.colors.ToArray();
				
				m.Optimize();

				MeshFilter mf = go.AddComponent<MeshFilter>();
				mf.sharedMesh = m;
				MeshRenderer mr = go.AddComponent<MeshRenderer>();
				mr.castShadows = false;
				mr.receiveShadows = false;					
				mr.sharedMaterial = kvp.Key;
			}

			yield return null;
		}
		// Runs after the last root, so this object removes itself once the bake ends.
		Destroy(gameObject);
	}
}

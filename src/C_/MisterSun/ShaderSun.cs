/*
 * Bakes static lighting into vertex colors and collapses each environment hierarchy into one mesh
 * per material. For every root in environments, mesh filters are grouped by their renderer's
 * shared material. Their vertices are moved to world space and colored from the angle toward this
 * object's position and from height against the water band. Primitive colliders are recorded
 * alongside. The originals are then destroyed and replaced by a same-named object holding the
 * merged meshes and a COLLISIONS child of copied colliders, and finally this object destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShaderSun : MonoBehaviour 
{
	public Color lightColor = Color.white;
	public Color shadowColor = Color.black;
	public Color waterColor = Color.cyan;
	public GameObject environment;
	public GameObject[] environments;
	public Vector2 waterLevel;
	public AnimationCurve lightBalance;
	
	/// <summary>
	/// Accumulates one material's merged geometry; verts, norms, uvs and colors stay index-aligned
	/// per vertex, while tris holds indices into verts. Because the lists are references, a copy of
	/// this struct read back from the dictionary still appends into the stored lists, so nothing
	/// has to be written back. Collider type, trigger flag and layer come from the first mesh
	/// filter seen with that material.
	/// </summary>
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
	
	/// <summary>
	/// Record of a primitive collider to recreate: the collider supplies its shape values, its
	/// transform supplies world pose and scale, and type is the kind detected when it was gathered.
	/// </summary>
	protected struct CWT	
	{
		public Collider collider;
		public Transform transform;
		public CType type;
	}
	
	void OnDrawGizmos() 
	{
		Gizmos.DrawIcon(transform.position,"MisterSun.png");
	}
	
	/// <summary>
	/// Reports NONE when the object has no collider; otherwise classifies the collider found.
	/// </summary>
	CType GetColliderType(GameObject obj)
	{
		if (obj.collider != null) return GetColliderType(obj.collider);
		return CType.NONE;
	}
	
	/// <summary>
	/// Uses is-checks, so subclasses of the four collider types are classified as their base type;
	/// any other collider yields NONE.
	/// </summary>
	CType GetColliderType(Collider c)
	{
		if (c is SphereCollider) return CType.SPHERE;
		else if (c is CapsuleCollider) return CType.CAPSULE;
		else if (c is BoxCollider) return CType.BOX;
		else if (c is MeshCollider) return CType.MESH;
		else return CType.NONE;
	}

	/// <summary>
	/// Runs the whole bake synchronously, so the frame stalls until every environment is rebuilt.
	/// Any exception is logged and stops the loop; environments already rebuilt stay rebuilt, and
	/// this object is not destroyed.
	/// </summary>
	public void BakeEnvironment()
	{
		float startTime = Time.realtimeSinceStartup;
		int nVerts = 0;
		
		// With no array assigned, the single environment field becomes the one root to bake.
		if (environments == null || environments.Length < 1) environments = new GameObject[1] {environment};
		
		try
		{
			for (int j = 0; j < environments.Length; ++j)
			{
				GameObject environment = environments[j];
				
				List<CWT> CWTList = new List<CWT>();
				Dictionary<Material, MeshMergeStruct> materialIndex = new Dictionary<Material, MeshMergeStruct>();
				MeshFilter[] meshFilter = environment.GetComponentsInChildren<MeshFilter>();
				foreach (MeshFilter mf in meshFilter)
				{
					// Objects without a renderer or material cannot be grouped, so their meshes
					// are left out of the merged result.
					if (mf.gameObject.renderer == null || mf.gameObject.renderer.sharedMaterial == null) {
						continue;
					}
					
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
						// Collider settings are sampled only here, for the first mesh of each
						// material; later meshes with the same material inherit them.
						merger.colliderType = GetColliderType(mf.gameObject);
						if (merger.colliderType == CType.MESH) merger.isTrigger = mf.gameObject.collider.isTrigger;
						merger.layer = mf.gameObject.layer;
						materialIndex.Add(mf.gameObject.renderer.sharedMaterial, merger);
					}
	
					// Indices are shifted by the vertices already merged: if an earlier mesh added
					// 4 vertices, this mesh's index 0 becomes 4. This has to run before this
					// mesh's own vertices are appended below.
					foreach (int i in mf.mesh.triangles)
					{				
						merger.tris.Add(merger.verts.Count + i);
					}
					
					// Vertices and normals are baked into world space, which is why the merged
					// objects are later left at the origin with no transform of their own.
					Matrix4x4 transformer = mf.transform.localToWorldMatrix;
					nVerts += mf.mesh.vertexCount;
					
					for (int i = 0; i < mf.mesh.vertices.Length; i++)
					{
						Vector3 normal = Vector3.Normalize(transformer.MultiplyVector(mf.mesh.normals[i]));
						Vector3 vertex = transformer.MultiplyPoint3x4(mf.mesh.vertices[i]);
						// The dot product of the normal and the direction toward this object
						// ranges from -1 (facing away) to 1 (facing it); lightBalance maps that
						// value to the blend between shadowColor and lightColor.
						float lightAmount = lightBalance.Evaluate(Vector3.Dot(normal, Vector3.Normalize(transform.position - vertex)));
						Color vertColor = Color.Lerp(shadowColor, lightColor, lightAmount);
						// Height fades toward waterColor across the band from waterLevel.x to
						// waterLevel.y. Color.Lerp clamps its factor, so with waterLevel (0, 10) a
						// vertex at y = 5 is half water, one at y <= 0 is pure water, and one at y
						// >= 10 keeps its lit color.
						vertColor = Color.Lerp(waterColor, vertColor, (vertex.y-waterLevel.x) / (waterLevel.y - waterLevel.x));
						
						merger.norms.Add(normal);
						merger.verts.Add(vertex);
						merger.colors.Add(vertColor);
						merger.uvs.Add(mf.mesh.uv[i]);
					}
				}
					
				// put the colliders from our MERGED object onto the new object
				foreach (Collider c in environment.GetComponentsInChildren<Collider>())
				{
					// Mesh colliders are skipped here because they are rebuilt from the merged
					// mesh for each material.
					CType type = GetColliderType(c);
					if (type != CType.NONE && type != CType.MESH)
					{
						CWTList.Add(new CWT() {transform = c.transform, collider = c, type = type});
					}
				}
				
				// make a new, empty object for our world
				GameObject newEnvironment = new GameObject();
				// Destroy only takes effect at the end of the frame, so the original's name,
				// parent and colliders stay readable for the rest of this pass.
				newEnvironment.name = environment.name;
				// Assigning parent keeps the new object's world pose, so it stays at the world
				// origin with unit scale, which the world-space vertices and the copied colliders
				// rely on.
				newEnvironment.transform.parent = environment.transform.parent;
				
				// clear the memory for our original environment object
				Destroy(environment);
				
				// build condensed mesh objects for each of our materials
				foreach (KeyValuePair<Material, MeshMergeStruct> kvp in materialIndex)
				{
					GameObject go = new GameObject("Condensed " + kvp.Key.name);
					go.transform.parent = newEnvironment.transform;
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
					
					// Only materials whose first mesh had a MeshCollider get one, built on the
					// whole merged mesh, so it covers every mesh merged under that material.
					if (kvp.Value.colliderType == CType.MESH)
					{
						MeshCollider mc = go.AddComponent<MeshCollider>();
						mc.sharedMesh = m;
						mc.isTrigger = kvp.Value.isTrigger;
					}
				}
				
				GameObject newCollisions = null;
				
				// The COLLISIONS holder is created only when at least one primitive collider was
				// found; the delegate below runs once per list entry and parents to it.
				if (CWTList.Count > 0)
				{
					newCollisions = new GameObject("COLLISIONS");
					newCollisions.transform.parent = newEnvironment.transform;
				}
				
				CWTList.ForEach(delegate(CWT cwt)
				{
					CType collType = GetColliderType(cwt.collider);
					if (collType != CType.NONE && collType != CType.MESH)
					{
						// Named after the collider's parent when it has one, otherwise after the
						// collider's own object, plus the type, e.g. "Rock_BOX".
						GameObject go = new GameObject((cwt.transform.parent != null ? cwt.transform.parent.name : cwt.transform.name) + "_" + cwt.type.ToString());
						go.transform.parent = newCollisions.transform;
						go.transform.position = cwt.transform.position;
						go.transform.rotation = cwt.transform.rotation;
						// COLLISIONS and its parent have unit world scale, so using the original's
						// lossyScale as local scale reproduces its world size.
						go.transform.localScale = cwt.transform.lossyScale;
						go.layer = cwt.transform.gameObject.layer;
						switch (collType)
						{
						case CType.SPHERE:
							SphereCollider sph = go.AddComponent<SphereCollider>();
							sph.center = (cwt.collider as SphereCollider).center;
							sph.radius = (cwt.collider as SphereCollider).radius;
							break;
							
						case CType.CAPSULE:
							CapsuleCollider cap = go.AddComponent<CapsuleCollider>();
							cap.center = (cwt.collider as CapsuleCollider).center;
							cap.radius = (cwt.collider as CapsuleCollider).radius;
							cap.height = (cwt.collider as CapsuleCollider).height;
							cap.direction = (cwt.collider as CapsuleCollider).direction;
							break;
							
						case CType.BOX:
							BoxCollider box = go.AddComponent<BoxCollider>();
							box.center = (cwt.collider as BoxCollider).center;
							box.size = (cwt.collider as BoxCollider).size;
							break;
						}
						
						// The trigger flag and physics material are copied onto whichever
						// primitive was added.
						if (go.collider != null) 
						{
							go.collider.isTrigger = cwt.collider.isTrigger;
							go.collider.material = cwt.collider.material;
						}
					}
				});
			}
			// The baker removes itself once every environment is done, so a bake runs once.
			Destroy(gameObject);
		}
		catch (System.Exception e)
		{
			Debug.LogError("Failed to merge meshes: " + e.Message + "\n" + e.StackTrace);
		}
	}
	
	/// <summary>
	/// Starts the frame-sliced bake; the caller does not wait for it.
	/// </summary>
	public void DoBakeEnvironmentNonBlocking() 
	{
		StartCoroutine(BakeEnvironmentNonBlocking());
	}
	
	/// <summary>
	/// Follows the same steps as BakeEnvironment for each root. Vertex coloring yields after about
	/// 20 ms of work, and each root ends with a yield, so large scenes build over several frames.
	/// Null roots are skipped after a one-frame yield. There is no exception handler, so an error
	/// ends the coroutine without destroying this object.
	/// </summary>
	IEnumerator BakeEnvironmentNonBlocking()
	{
		// Falls back to the single environment only when it is set.
		if (environments == null || environments.Length < 1) {
			if (environment != null) {
				environments = new GameObject[1] {environment};
			}
		}
		
		for (int j = 0; j < environments.Length; ++j)
		{
			float start = Time.realtimeSinceStartup;
			int nVerts = 0;
			GameObject environment = environments[j];
			
			List<CWT> CWTList = new List<CWT>();
			
			if (environment == null) {
				yield return null;
				continue;
			}
				
			Dictionary<Material, MeshMergeStruct> materialIndex = new Dictionary<Material, MeshMergeStruct>();
			MeshFilter[] meshFilter = environment.GetComponentsInChildren<MeshFilter>();
			foreach (MeshFilter mf in meshFilter)
			{
				if (mf.gameObject.renderer == null || mf.gameObject.renderer.sharedMaterial == null) {
					continue;
				}
				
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
						
					merger.colliderType = GetColliderType(mf.gameObject);
					if (merger.colliderType == CType.MESH) merger.isTrigger = mf.gameObject.collider.isTrigger;
						
					merger.layer = mf.gameObject.layer;
						
					materialIndex.Add(mf.gameObject.renderer.sharedMaterial, merger);
				}

				int[] meshTriangles = mf.mesh.triangles;
				// Captures the vertex offset before this mesh's vertices are appended, with the
				// same shift as in BakeEnvironment.
				int mergerVertCount = merger.verts.Count;
				foreach (int index in meshTriangles)
				{				
					merger.tris.Add(mergerVertCount + index);
				}
					
				Matrix4x4 transformer = mf.transform.localToWorldMatrix;
				nVerts += mf.mesh.vertexCount;
					
				float vLoadStart = Time.realtimeSinceStartup;
				// When reset is set, the 20 ms budget restarts on the first vertex processed after
				// resuming.
				bool reset = false;
				int i = 0;

				// Mesh arrays are read once per mesh, because every access to these properties
				// returns a fresh copy.
				Vector3[] meshNormals = mf.mesh.normals;
				Vector3[] meshVertices = mf.mesh.vertices;
				Vector2[] meshUV = mf.mesh.uv;
				// The light position is read once per mesh, so moving this object mid-bake affects
				// only later meshes.
				Vector3 position = transform.position;
				int vertexCount = mf.mesh.vertexCount;
				while (i < vertexCount)
				{
					if (reset)
					{
						reset = false;
						vLoadStart = Time.realtimeSinceStartup;
					}
						
					Vector3 normal = Vector3.Normalize(transformer.MultiplyVector(meshNormals[i]));
					Vector3 vertex = transformer.MultiplyPoint3x4(meshVertices[i]);
					float lightAmount = lightBalance.Evaluate(Vector3.Dot(normal, Vector3.Normalize(position - vertex)));
					Color vertColor = Color.Lerp(shadowColor, lightColor, lightAmount);
					vertColor = Color.Lerp(waterColor, vertColor, (vertex.y-waterLevel.x) / (waterLevel.y - waterLevel.x));
						
					merger.norms.Add(normal);
					merger.verts.Add(vertex);
					merger.colors.Add(vertColor);
					merger.uvs.Add(meshUV[i]);
						
					++i;

					// Once more than 0.02 s has passed since the budget started, the rest of this
					// mesh waits until the next frame. The partial data stays in the lists, which
					// are not turned into meshes until the whole root is merged.
					if (Time.realtimeSinceStartup - vLoadStart > .02f)
					{
						reset = true;
						yield return null;
					}
				}
			}
				
			// put the colliders from our MERGED object onto the new object
			foreach (Collider c in environment.GetComponentsInChildren<Collider>())
			{
				CType type = GetColliderType(c);
				if (type != CType.NONE && type != CType.MESH)
				{
					CWT existingCWT = new CWT();
					existingCWT.transform = c.transform;
					existingCWT.collider = c;
					existingCWT.type = type;
					
					CWTList.Add(existingCWT);
				}
			}
			
			// make a new, empty object for our world
			GameObject newEnvironment = new GameObject();
			// No yield separates the Destroy below from the collider copying, so the originals are
			// still readable when CWTList is processed.
			newEnvironment.name = environment.name;
			newEnvironment.transform.parent = environment.transform.parent;
			
			// clear the memory for our original environment object
			Destroy(environment);
			
			// build condensed mesh objects for each of our materials
			foreach (KeyValuePair<Material, MeshMergeStruct> kvp in materialIndex)
			{
				GameObject go = new GameObject("Condensed " + kvp.Key.name);
				go.transform.parent = newEnvironment.transform;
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
					
				if (kvp.Value.colliderType == CType.MESH)
				{
					MeshCollider mc = go.AddComponent<MeshCollider>();
					mc.sharedMesh = m;
					mc.isTrigger = kvp.Value.isTrigger;
				}
			}

			GameObject newCollisions = null;
			
			if (CWTList.Count > 0)
			{
				newCollisions = new GameObject("COLLISIONS");
				newCollisions.transform.parent = newEnvironment.transform;
			}
			
			CWTList.ForEach(delegate(CWT cwt)
			{
				CType collType = GetColliderType(cwt.collider);
				if (collType != CType.NONE && collType != CType.MESH)
				{
					GameObject go = new GameObject((cwt.transform.parent != null ? cwt.transform.parent.name : cwt.transform.name) + "_" + cwt.type.ToString());
					go.transform.parent = newCollisions.transform;
					go.transform.position = cwt.transform.position;
					go.transform.rotation = cwt.transform.rotation;
					go.transform.localScale = cwt.transform.lossyScale;
					go.layer = cwt.transform.gameObject.layer;
					switch (collType)
					{
					case CType.SPHERE:
						SphereCollider sph = go.AddComponent<SphereCollider>();
						sph.center = (cwt.collider as SphereCollider).center;
						sph.radius = (cwt.collider as SphereCollider).radius;
						break;
						
					case CType.CAPSULE:
						CapsuleCollider cap = go.AddComponent<CapsuleCollider>();
						cap.center = (cwt.collider as CapsuleCollider).center;
						cap.radius = (cwt.collider as CapsuleCollider).radius;
						cap.height = (cwt.collider as CapsuleCollider).height;
						cap.direction = (cwt.collider as CapsuleCollider).direction;
						break;
						
					case CType.BOX:
						BoxCollider box = go.AddComponent<BoxCollider>();
						box.center = (cwt.collider as BoxCollider).center;
						box.size = (cwt.collider as BoxCollider).size;
						break;
					}
					
					if (go.collider != null) {
						go.collider.isTrigger = cwt.collider.isTrigger;
						go.collider.material = cwt.collider.material;
					}
				}
			});
			
			// At least one frame passes between roots.
			yield return null;
		}
		// Reached only after every root, so this object is destroyed after the last one is built.
		Destroy(gameObject);
	}
}

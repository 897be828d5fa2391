using UnityEngine;

/// <summary>
/// Thin wrappers over Resources.Load. Nothing is cached, so every call goes to Resources.
/// </summary>
public static class RuntimeLoad
{
	/// <summary>
	/// Returns false with res null when nothing exists at resPath or the asset there is not of
	/// resType.
	/// </summary>
	public static bool AsObject(string resPath, System.Type resType, out Object res) {
		
		res = Resources.Load(resPath, resType);
		
		if(res == null) {
			return false;
		}
		
		return true;
	}
	
	public static bool AsObject(string resPath, out Object res) {
		
		res = Resources.Load(resPath);
		
		if(res == null) {
			return false;
		}
		
		return true;
	}

	/// <summary> Check Resources to see if a given Gameobject Asset exists
	///				Assets from Resources must be of type GameObject
	/// </summary>
	/// <param name="GameObject.LoadFrom"> Set GameObject.LoadFrom to the instantiated object, else set GameObject.LoadFrom to the object loaded from  Resources)
	///		In either case, this returns true if Resources contains the object to load, false if it does not</param>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> Returns whether or not the resource exists
	/// 
	/// OVERLOAD - Custom GameObject extension method
	/// </returns>
	public static bool LoadFrom(this GameObject obj, string resPath, bool instantiate)
	{
		return LoadFrom(obj, resPath, instantiate, null);
	}

	/// <summary> Check Resources to see if a given Gameobject Asset exists
	///				Assets from Resources must be of type GameObject
	/// </summary>
	/// <param name="GameObject.LoadFrom"> Set GameObject.LoadFrom to the instantiated object, else set GameObject.LoadFrom to the object loaded from  Resources)
	///		In either case, this returns true if Resources contains the object to load, false if it does not</param>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> Returns whether or not the resource exists
	/// 
	/// OVERLOAD - Custom GameObject extension method
	/// </returns>
	public static bool LoadFrom(this GameObject obj, string resPath, bool instantiate, Transform parent)
	{		
		// Only assets of type GameObject are found, so another asset type at this path gives
		// false.
		Object res = Resources.Load(resPath, typeof(GameObject));
		if(res == null)
		{	
			obj = null;
			return false;
		}//end if
		
		// Without instantiate the result is the shared loaded asset, not a scene object. Editing
		// it affects everything else holding that asset.
		if (instantiate)
		{
			obj = (GameObject)Object.Instantiate(res);
		}//end if
		else
		{
			obj = (GameObject)res;
		}//end else

		// Only fresh instances are reparented, never the asset itself. Setting transform.parent
		// keeps the world transform, so the local values are reset afterwards. This puts the
		// instance at the parent's origin with the parent's rotation and scale.
		if (instantiate && parent != null)
		{
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}//end if
		return true;
	}
	
	/// <summary> Check Resources to see if a given Gameobject Asset exists
	///				Assets from Resources must be of type GameObject
	/// </summary>
	/// <param name="obj"> obj is set to the instantiated object, otherwise obj is set to the object loaded from Resources)
	///		In either case, this returns true if Resources contains the object to load, false if it does not</param>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> Returns whether or not the loaded asset contained the necessary object</returns>
	public static bool AsGameObject(string resPath, out GameObject obj, bool instantiate)
	{
		return AsGameObject(resPath, out obj, instantiate, null);
	}
	
	/// <summary> Check Resources to see if a given Gameobject Asset exists
	///				Assets from Resources must be of type GameObject
	/// </summary>
	/// <param name="obj"> set to the instantiated object, otherwise obj is set to the object loaded from Resources)
	///		In either case, this returns true if Resources contains the object to load, false if it does not</param>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> Returns whether or not the loaded asset contained the necessary object</returns>
	public static bool AsGameObject(string resPath, out GameObject obj, bool instantiate, Transform parent)
	{	
		// Returns false with obj null when no GameObject exists at resPath.
		Object res = Resources.Load(resPath, typeof(GameObject));
		if(res == null)
		{	
			obj = null;
			return false;
		}//end if

		if (instantiate)
		{
			// Each instantiate call makes a new scene object, which the caller is responsible for
			// destroying.
			obj = (GameObject)Object.Instantiate(res);
		}//end if
		else
		{
			obj = (GameObject)res;
		}//end else

		// Same rule as above: a parent is applied only to instances, and the local transform is
		// reset because reparenting keeps the world transform.
		if (instantiate && parent != null)
		{
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
		}//end if
		return true;
	}
	
	/// <summary> Load gameobject from Resources.
	///		Returns null if Resources does not contain the object to load
	/// </summary>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <returns> GameObject loaded </returns>
	public static T LoadFrom<T>(string resPath) where T : Object
	{		
		// Never instantiates; the shared loaded asset is returned.
		return LoadFrom<T>(resPath, false);
	}
	
	/// <summary> Load gameobject from Resources.
	///		Returns null if Resources does not contain the object to load
	/// </summary>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> GameObject loaded </returns>
	public static T LoadFrom<T>(string resPath, bool instantiate) where T : Object
	{
		// The asset at resPath must be of type T, otherwise null is returned.
		Object res = Resources.Load(resPath, typeof(T));
		T component = null;
		if (res != null)
		{
			// A copy is made only when instantiate is true.
			if (instantiate)
			{
				component = (T)(Object)Object.Instantiate(res);
			}//end if
			else
			{
				component = (T)(Object)res;
			}//end else
		}//end if
		else
		{	
			component = (T)(Object)null;
			return null;
		}//end if
		
		return component;
	}
	
	/// <summary> Load gameobject from Resources.
	///		Returns null if Resources does not contain the object to load
	/// </summary>
	/// <param name="resPath"> A relative path to a GameObject in Resources</param>
	/// <param name="instantiate"> Instantiate the object. True to instantiate</param>
	/// <returns> GameObject loaded </returns>
	public static GameObject LoadFrom(string resPath, bool instantiate, Transform parent)
	{
		// Same loading rules as AsGameObject, but a missing asset is reported by returning null
		// rather than false.
		Object res = Resources.Load(resPath, typeof(GameObject));
		GameObject obj = null;
		
		if (res != null)
		{
			if (instantiate)
			{
				obj = (GameObject)Object.Instantiate(res);
			}//end if
			else
			{
				obj = (GameObject)res;
			}//end else
			
			// The parent is ignored when instantiate is false, so a loaded asset is never attached
			// to the scene.
			if (instantiate && parent != null)
			{
				obj.transform.parent = parent;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
			}//end if
		}//end if
		else
		{	
			obj = null;
			return null;			
		}//end if

		return obj;
	}

	/// <summary> Loads a material from resources.
	///		In either case, this returns true if Resources contains the object to load, false if it does not			
	/// </summary>
	/// <param name="mat"> The material from resources. If <paramref name="instantiate"/> is true, this is an instantiated copy</param>
	/// <param name="resPath"> A relative path to a Material in Resources</param>
	/// <param name="instantiate"> Instaniate the material. True to instantiate</param>
	/// <returns> If Resources contains the material to load, returns true. False otherwise.</returns>
	public static bool AsMaterial(string resPath, out Material mat, bool instantiate)
	{
		Object res = Resources.Load(resPath, typeof(Material));
		if(res == null)
		{	
			mat = null;
			return false;
		}//end if
		
		// With instantiate true the caller gets its own Material, so edits do not change the asset
		// shared by other renderers.
		if(instantiate)
		{
			mat = (Material)Object.Instantiate(res);
		}//end if
		else
		{
			mat = (Material)res;
		}//end else

		return true;
	}
	
	/// <summary> Check Resources to see if a given Texture Asset exists
	///		Assets from Resources must be of type Texture
	/// </summary>
	/// <param name="tex"> obj is set to the texture loaded from Resources)
	///		The texture will remain the same</param>
	/// <param name="resPath"> A relative path to a Texture in Resources</param>
	/// <param name="instantiate"> Instaniate the texture. True to instantiate</param>
	/// <returns> If Resources contains the texture to load, returns true. False otherwise.</returns>
	public static bool AsTexture(string resPath, out Texture tex, bool instantiate)
	{
		// Of these loaders, only this one logs an error when the asset is missing.
		Object res = Resources.Load(resPath, typeof(Texture));
		if(res == null)
		{	
			tex = null;
			Debug.LogError("ERROR: Failed to load Texture at path: " + resPath);
			return false;
		}//end if
		
		if(instantiate)
		{
			tex = (Texture)Object.Instantiate(res);
		}//end if
		else
		{
			tex = (Texture)res;
		}//end else

		return true;
	}
	
	/// <summary> Checks Resources to see if a Textmesh Gameobject exists and instantiates it at the given local position of a given transform
	///		This should be used when instantiating concurrent text objects, which are objects where one object will sit underneath another in the draw order. This is usually used
	///			with regards to text objects. For instance, if the same text needs to appear on both the left and right eye sides of the screen in VR, the texture will need to overlap
	///			texts. Custom GUI Fonts don't work for this.
	///		Textmeshes loaded from the given GameObject must only have a single Textmesh component. Children with Textmeshes will be ignored.
	/// </summary>
	/// <param name="resPath"> A relative path to the GameObject in Resources</param>
	/// <param name="tMesh"> Reference for the newly instantiated Text Object</param>
	/// <param name="tMeshSh"> Reference for the newly instantiated Text Object's shadow</param>
	/// <param name="parent"> 
	/// A parent transform that the newly-instantiated gameObjects will move with.
	/// The text and text shadow will be attached to the parent, so any changes to the parent's Position, Rotation and Scale
	///	will be reflected in the text and text shadow
	/// </param>
	/// <param name="characterSize"> The text size</param>
	/// <returns> Returns whether or not the gameObject prefab contained the relevent Textmeshes to instantiate</returns>
	public static bool AsInstantiatedTextMeshFromPrefab(string resPath, out TextMesh tMesh, out TextMesh tMeshSh, Transform parent, float characterSize)
	{
		// Defaults: white text, centered anchor, render queue 3004 and Layer.Gui.
		return AsInstantiatedTextMeshFromPrefab(resPath, out tMesh, out tMeshSh, parent, characterSize, Color.white, TextAnchor.MiddleCenter, 3004, Layer.Gui);
	}
	
	/// <summary> Checks Resources to see if a Textmesh Gameobject exists and instantiates it at the given local position of a given transform
	///		This should be used when instantiating concurrent text objects, which are objects where one object will sit underneath another in the draw order. This is usually used
	///			with regards to text objects. For instance, if the same text needs to appear on both the left and right eye sides of the screen in VR, the texture will need to overlap
	///			texts. Custom GUI Fonts don't work for this.
	///		Textmeshes loaded from the given GameObject must only have a single Textmesh component. Children with Textmeshes will be ignored.
	/// </summary>
	/// <param name="resPath"> A relative path to the GameObject in Resources</param>
	/// <param name="tMesh"> Reference for the newly instantiated Text Object</param>
	/// <param name="tMeshSh"> Reference for the newly instantiated Text Object's shadow</param>
	/// <param name="parent"> 
	/// A parent transform that the newly-instantiated gameObjects will move with.
	/// The text and text shadow will be attached to the parent, so any changes to the parent's Position, Rotation and Scale
	///	will be reflected in the text and text shadow
	/// </param>
	/// <param name="characterSize"> The text size</param>
	/// <param name="fontColor"> Font color of the text</param>
	/// <param name="anchor"> Text anchor, alignment and pivot</param>
	/// <param name="renderQueue"> Draw priority of this text (The lower the number, the higher priority to draw first)</param>
	/// <param name="layer"> Camera layer that will draw this text</param>
	/// <returns> Returns whether or not the gameObject prefab contained the relevent Textmeshes to instantiate</returns>
	public static bool AsInstantiatedTextMeshFromPrefab(string resPath, out TextMesh tMesh, out TextMesh tMeshSh, Transform parent, float characterSize, Color fontColor, TextAnchor anchor, int renderQueue, int layer)
	{
		// ---------------- Original Text -------------------
		// The object of interest is loaded from resources
		Object res = Resources.Load(resPath, typeof(GameObject));
		// Nothing is instantiated when the prefab is missing.
		if(res == null)
		{	
			tMesh = null;
			tMeshSh = null;
			return false;
		}//end if
		
		// Two copies of the same prefab: one for the text and one for its shadow.
		GameObject gObj = (GameObject)Object.Instantiate(res);
		GameObject gObjSh = (GameObject) Object.Instantiate(res);

		gObj.transform.parent = parent;
		gObj.transform.localPosition = Vector3.zero;
		gObj.transform.localRotation = Quaternion.identity;
		gObj.transform.localScale = Vector3.one;
		gObj.layer = layer;
		
		// ---------------- Shadow Text -------------------
		gObjSh.transform.parent = gObj.transform;
		// The shadow is a child of the text, so it follows every move of it. It sits 2 units
		// right, 2 down and 1 along local +z from the text.
		gObjSh.transform.localPosition = new Vector3(2, -2, 1);
		gObjSh.layer = layer;
		
		tMesh = gObj.GetComponent<TextMesh>();
		tMeshSh = gObjSh.GetComponent<TextMesh>();
		// Both copies come from one prefab, so either both roots have a TextMesh or neither does.
		// In the latter case false is returned, but the two instantiated objects are not
		// destroyed.
		if(tMesh != null && tMeshSh != null)
		{
			// Accessing renderer.material gives each renderer its own material copy. The color and
			// render queue set here therefore do not change the prefab's shared material.
			tMesh.renderer.material.SetColor("_Color", fontColor);
			tMesh.renderer.material.renderQueue = renderQueue;			
			tMesh.characterSize = characterSize;
			tMesh.anchor = anchor;

			// The shadow is always black, whatever fontColor is, and shares the text's render
			// queue and size.
			tMeshSh.renderer.material.SetColor("_Color", Color.black);
			tMeshSh.renderer.material.renderQueue = renderQueue;			
			tMeshSh.characterSize = characterSize;
			tMeshSh.anchor = anchor;
			
			return true;
		}//end if
		else
		{
			return false;
		}//end else		
	}
}

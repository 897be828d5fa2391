/*
 * Loads a game object through RuntimeLoad and attaches it under a parent, replacing a child with
 * the same name.
 */
using UnityEngine;


/// <summary>
/// a Simple static class that can be used to load and clone a new 
/// </summary>
public class Cloner {

    /// <summary>
    /// Returns null when loading fails. Once per existing child, a child with the loaded object's
    /// name is looked up and destroyed; the object is then parented with zero local position, unit
    /// scale and the parent's world rotation.
    /// </summary>
    public static GameObject Load(string new_object_res_path, Transform parent_transform) {
        GameObject newObject = null;
        if (!RuntimeLoad.AsGameObject(new_object_res_path, out newObject, true)) { return null; }
        var existing = parent_transform.childCount;
        for (var i = 0; i < existing; i++) {
            var child = parent_transform.Find(newObject.name);
            if (child) {
                Object.Destroy(child.gameObject);				
            }
        }
        

        newObject.transform.parent = parent_transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        newObject.transform.rotation = parent_transform.rotation;
        return newObject;
    }

}

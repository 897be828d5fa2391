using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ResourceLoader class provides the functionality to load resources
/// from a cache instead of actually from the disk.
/// </summary>
public class ResourceLoader {
	/// <summary>
	/// A key-value pair whose key is a relative path to the resource
	/// and whose value is the object loaded from that resource.
	/// </summary>
	private Dictionary<string, Object> objects = new Dictionary<string, Object>();
	
	/// <summary>
	/// Loads an object from the provided resource file path.
	/// </summary>
	public Object load(string resource_file_path) {
		return load(resource_file_path, true);
	}

	/// <summary>
	/// Loads an object from the provided resource file path.
	/// </summary>
	public Object load(string resource_file_path, bool return_instance) {

		// A null or empty path returns null before the cache is touched.
		if(resource_file_path == null || resource_file_path.Length == 0) {
			return null;
		}
		
		// The cache holds the loaded assets themselves. With return_instance true, every call
		// hands out a fresh copy, and the cached original is returned only when return_instance is
		// false.
		if(objects.ContainsKey(resource_file_path)) {
			if(return_instance) {
				return Object.Instantiate(objects[resource_file_path]);
			}
			return objects[resource_file_path];
		}
		
		Object obj = Resources.Load(resource_file_path);
		
		// Failed loads are not cached, so a missing path goes to Resources again on every call.
		if(obj == null) {
			return null;
		}
		
		objects.Add(resource_file_path, obj);

		if(return_instance) {
			return Object.Instantiate(obj);
		}
		return obj;
	}

	/// <summary>
	/// Check whether a key by given <paramref name="resource_file_path"/>
	/// exists in the resource pool (cache).
	/// </summary>
	/// <param name="resource_file_path"> A path to the resource file.</param>
	/// <returns>
	/// Whether the resource loader contains the resource identified by the
	/// provided resource path.
	/// </returns>
	public bool resourceIsLoaded(string resource_file_path) {
		// A null path throws here because Dictionary rejects null keys. load returns null for it
		// instead.
		return objects.ContainsKey(resource_file_path);
	}
	
	/// <summary>
	/// Remove cached object from memory.
	/// </summary>
	/// <param name="resource_file_path">
	/// The path tothe file that created the object that
	/// is cached in resource pool.
	/// </param>
	/// <returns>
	/// Whether the resource was unloaded from the cache.
	/// </returns>
	public bool unload(string resource_file_path) {

		if(objects.ContainsKey(resource_file_path)) {
			// Only the cache reference is dropped. Neither the asset nor copies already handed out
			// are destroyed.
			objects.Remove(resource_file_path);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Flush cache. Remove all cached objects from memory.
	/// </summary>
	public void unloadAll() {
		if(objects != null) {
			objects.Clear();
		}
	}

}

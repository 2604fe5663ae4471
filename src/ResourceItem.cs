/*
 * Unloads the named resource through ResourceManager when destroyed, if one is set.
 */
using UnityEngine;

public class ResourceItem : MonoBehaviour {

	public string resource;

	void OnDestroy() {
		if (resource != null) {
			ResourceManager.inst.Unload(resource);
		}
	}
}

/*
 * Tracks lazily loaded components in active and inactive lists and unloads inactive ones when
 * their summed memoryUsed exceeds maxMemorySize. The singleton is created on first access on a new
 * GameObject whose Setup builds the lists; only SetInactive triggers cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class LazyloadingMgr : MonoBehaviour {
	/// <summary>
	/// maxMemorySize is multiplied by this before comparison with summed memoryUsed values.
	/// </summary>
	private const float MB_BYTES = 1000000;

	private static LazyloadingMgr _instance = null;
	public static LazyloadingMgr instance {
		get {
			if(_instance == null) {
				GameObject go = new GameObject("LazyloadingMgr");
				_instance = go.AddComponent<LazyloadingMgr>();
				_instance.Setup();
			}
			return _instance;
		}
	}
	void Setup() {
		activeItems = new List<LazyloadingComponent>();
		inactiveItems = new List<LazyloadingComponent>();
	}

	public float maxMemorySize = 30; // MB

	List<LazyloadingComponent> activeItems;
	List<LazyloadingComponent> inactiveItems;
	
	public void SetActive(LazyloadingComponent item) {
		if(inactiveItems.Contains(item)) inactiveItems.Remove(item);
		if(!activeItems.Contains(item)) activeItems.Add(item);
	}
	
	public void SetInactive(LazyloadingComponent item) {
		if(activeItems.Contains(item)) activeItems.Remove(item);
		if(!inactiveItems.Contains(item)) inactiveItems.Add(item);
		
		CleanupMemory();
	}
	
	public void Clean(LazyloadingComponent item) {
		if(activeItems.Contains(item)) activeItems.Remove(item);
		if(inactiveItems.Contains(item)) inactiveItems.Remove(item);
		
		item.Unload();
	}
	
	/// <summary>
	/// Unloads from the front of the inactive list, earliest added first, recomputing the sum after
	/// each Clean until it is at or under the limit or the list is empty.
	/// </summary>
	void CleanupMemory() {
		float maxSize = maxMemorySize * MB_BYTES;
		
		float memoryUnused = GetMemoryUnused();
		
		if(memoryUnused > maxSize) {
			while(memoryUnused > maxSize && inactiveItems.Count > 0) {
				Clean(inactiveItems[0]);
				memoryUnused = GetMemoryUnused();
			}
		}
	}
	
	float GetMemoryUsed() {
		float size = 0;
		for(int i = 0; i < activeItems.Count; i++) {
			size += activeItems[i].memoryUsed;
		}
		
		return size;
	}
	
	float GetMemoryUnused() {
		float size = 0;
		for(int i = 0; i < inactiveItems.Count; i++) {
			size += inactiveItems[i].memoryUsed;
		}
		
		return size;
	}
	
	float GetTotalMemory() {
		return GetMemoryUsed() + GetMemoryUnused();
	}
}

// Stand-in for PathologicalGames PoolManager: named pools that spawn instances of their prefabs and keep despawned ones for reuse.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		// The live pools by poolName.
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	// The instances of one prefab: those out (spawned) and those kept for reuse (despawned).
	[Serializable]
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount;
		internal List<Transform> spawned = new List<Transform>(), despawned = new List<Transform>();

		public PrefabPool() { }
		public PrefabPool(Transform prefab) { this.prefab = prefab; }
		public string prefabName { get { return prefab.name; } }
	}

	// Registers itself under poolName (its object's name when empty) on Awake and makes a PrefabPool for
	// each entry of _perPrefabPoolOptions (a view sets them: prefab and preloadAmount). A prefab that is
	// spawned by Transform and has no pool yet gets one.
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();
		[NonSerialized] readonly Dictionary<string, PrefabPool> pools = new Dictionary<string, PrefabPool>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("(Clone)", "");
			PoolManager.Pools[poolName] = this;
			foreach (PrefabPool pp in _perPrefabPoolOptions)
			{
				if (pp.prefab == null || pools.ContainsKey(pp.prefabName)) continue;
				pools[pp.prefabName] = pp;
				for (int i = 0; i < pp.preloadAmount; i++) { Transform t = New(pp, transform); t.gameObject.SetActive(false); pp.despawned.Add(t); }
			}
		}

		void OnDestroy()
		{
			SpawnPool p;
			if (PoolManager.Pools.TryGetValue(poolName, out p) && p == this) PoolManager.Pools.Remove(poolName);
		}

		public PrefabPool GetPrefabPool(string prefabName)
		{
			PrefabPool pp;
			return pools.TryGetValue(prefabName, out pp) ? pp : null;
		}

		public Transform Spawn(string prefabName, Transform parent) { return Spawn(prefabName, Vector3.zero, Quaternion.identity, parent); }

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pp = GetPrefabPool(prefabName);
			if (pp == null) { Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName); return null; }
			return Spawn(pp, pos, rot, parent);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			PrefabPool pp = GetPrefabPool(prefab.name);
			if (pp == null) pools[prefab.name] = pp = new PrefabPool(prefab);
			return Spawn(pp, pos, rot, parent);
		}

		// Reuses a despawned instance or makes one, puts it under parent (the pool when null) at pos and
		// rot (local to that parent), and activates it.
		Transform Spawn(PrefabPool pp, Vector3 pos, Quaternion rot, Transform parent)
		{
			pp.despawned.RemoveAll(t => t == null);
			Transform inst;
			if (pp.despawned.Count > 0) { inst = pp.despawned[0]; pp.despawned.RemoveAt(0); }
			else inst = New(pp, parent != null ? parent : transform);
			inst.SetParent(parent != null ? parent : transform, false);
			inst.localPosition = pos;
			inst.localRotation = rot;
			pp.spawned.Add(inst);
			inst.gameObject.SetActive(true);
			return inst;
		}

		Transform New(PrefabPool pp, Transform parent)
		{
			Transform inst = Instantiate(pp.prefab, parent);
			inst.name = pp.prefabName + (pp.spawned.Count + pp.despawned.Count + 1).ToString("000");
			return inst;
		}

		// Deactivates the instance and keeps it, under parent, for reuse.
		public void Despawn(Transform instance, Transform parent)
		{
			foreach (PrefabPool pp in pools.Values)
			{
				if (!pp.spawned.Remove(instance)) continue;
				pp.despawned.Add(instance);
				instance.gameObject.SetActive(false);
				instance.SetParent(parent != null ? parent : transform, false);
				return;
			}
			Debug.LogWarning("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " was not spawned here");
		}

		// Despawns every instance that this pool has out, keeping them under parent.
		public void DespawnAll(Transform parent)
		{
			foreach (PrefabPool pp in new List<PrefabPool>(pools.Values))
				foreach (Transform t in pp.spawned.ToArray()) if (t != null) Despawn(t, parent); else pp.spawned.Remove(t);
		}
	}
}

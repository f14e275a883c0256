/*
 * Recycles GameObject instances per prefab name instead of destroying and re-instantiating them.
 * Each name maps to a record holding how many instances were ever created and a list of inactive
 * instances parked under this component's transform. Handing out takes from that list or
 * instantiates a new one, and returning parks the object or destroys it; -1 in either limit means
 * no limit. Awake must run before any call, since it creates the dictionary. Instances receive
 * PoolAllocate, PoolReset and PoolDestroy broadcasts at the matching moments.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	/// <summary>
	/// Counted in allocatedCount, which only FlushPool resets; destroying an instance never lowers
	/// it.
	/// </summary>
	public int maxAllocationsPerType;
	/// <summary>
	/// Caps the parked list of one name; returns beyond it are destroyed.
	/// </summary>
	public int maxPoolSizePerType;

	/// <remarks>Name of a component type added to every newly allocated instance</remarks>
	public string insertOnAllocationType;

	/// <summary>
	/// Object records, one per prefab, keyed with the prefab name
	/// </summary>
	Dictionary<string, ObjectRecord> free;

	/// <summary>
	/// allocatedCount covers every instance ever created for the name, while instances holds only
	/// the currently parked, inactive ones.
	/// </summary>
	protected class ObjectRecord
	{
		public int allocatedCount = 0;

        public List<GameObject> instances = new List<GameObject> ();
	}

	public int MaxAllocations
	{
		get { return maxAllocationsPerType; }
	}

	public int MaxPoolSize
	{
		get { return maxPoolSizePerType; }
	}
	
	/// Awake IS mandatory
	/// This is a part of the AWAKE/START framework - we need awake to create our dictionary before anyone could possibly access it :)
	void Awake()
	{
		free = new Dictionary<string, ObjectRecord> ();
	}

	public void PoolPreload(GameObject prefab)
	{
		GameObject instance = null;

		// The record is created here if the name is new; if either cap is already reached, nothing
		// is preloaded.
		ObjectRecord record = GetRecord (prefab);

		// Only pre-allocate the object up to the maximum size
		if (maxAllocationsPerType == -1 || record.allocatedCount < maxAllocationsPerType)
		{
			// Only allocate if we're not past the max pool size for this object
			if (maxPoolSizePerType == -1 || record.instances.Count < maxPoolSizePerType)
			{
				// Created at the origin; PoolInstantiate sets the real position and rotation when
				// it hands the instance out.
				instance = InstantiateInPool (prefab, Vector3.zero, Quaternion.identity, record);
				record.instances.Add (instance);
				instance.SetActive (false);
			}
		}
	}

    public GameObject PoolInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject instance = null;

		ObjectRecord record = GetRecord (prefab);

		// After destroying an objects, there will be "free" instances waiting to
		// be taken
		if (record.instances.Count > 0)
		{
			// The oldest parked instance is reused first.
			instance = record.instances[0];
			record.instances.RemoveAt(0);

			instance.transform.position = position;
			instance.transform.rotation = rotation;
			instance.SetActive (true);

			// Broadcast a message to the object that it's being reused
			// Sometimes objects need to be set in a 'virgin' state
			instance.BroadcastMessage ("PoolReset", null, SendMessageOptions.DontRequireReceiver);
		}
		else if (maxAllocationsPerType == -1 || record.allocatedCount < maxAllocationsPerType)
		{
			// Create a new instance if need be - but only up to the maximum allocation
			instance = InstantiateInPool (prefab, position, rotation, record);
		}
		// Null when nothing is parked and the allocation cap is reached, so callers must check.
		return instance;
	}

	public void PoolDestroy(GameObject obj, float delay)
	{
		// The delay is measured in real time, so Time.timeScale does not stretch it.
		StartCoroutine (DelayedPoolDestroy (obj, delay));
	}

	public void PoolDestroy(GameObject obj)
	{
		ObjectRecord record = null;

		// Records are found by name: instances keep the prefab name, so a renamed object or one
		// from an unknown prefab is destroyed outright.
		if (free.ContainsKey(obj.name) == false)
		{
			// Just destroy the thing if it's not in our pool yet.
			Destroy (obj);
		}
		else
		{
			record = free[obj.name];

			// If we have more than PoolSize instances of this object, then destroy it rather
			// than waiting on it to be used again.
			if (maxPoolSizePerType == -1 || record.instances.Count < maxPoolSizePerType)
			{
				record.instances.Add(obj);

				// Sent before the object is deactivated, while it is still active.
				obj.BroadcastMessage("PoolDestroy", null, SendMessageOptions.DontRequireReceiver);

				// Make the GameObject a child of the PoolManager, so it's out of the way and so
				// we can find it easily when active.
                // We need this or we couldn't easily re-use the gameobject
				obj.transform.parent = transform;
				obj.SetActive (false);
			}
			else
			{
				// The destroyed instance still counts toward maxAllocationsPerType.
				Destroy (obj);
			}
		}
	}

	/// <summary>
	/// Only parked instances are destroyed; objects currently handed out survive, but their records
	/// are gone, so returning them later destroys them.
	/// </summary>
	public void FlushPool()
	{
		// Remove all instances from the pool GameObjects
		foreach (KeyValuePair<string, ObjectRecord> element in free)
		{
			for (int i = 0; i < element.Value.instances.Count; i++)
			{
				Destroy (element.Value.instances[i]);
			}

			element.Value.instances.Clear();
			element.Value.allocatedCount = 0;
		}

		free.Clear ();
	}

	/// <summary>
	/// Counts parked instances only, not all allocated ones; unknown names give 0 without creating
	/// a record.
	/// </summary>
	public int GetInstanceCount(GameObject prefab)
	{
		int count = 0;

		ObjectRecord record = null;
		if (free.ContainsKey (prefab.name))
		{
			record			= free[prefab.name];
			count		= record.instances.Count;
		}

		return count;
	}

	/// <summary>
	/// Creating the record on first use is what registers a name, so later PoolDestroy calls pool
	/// instead of destroying.
	/// </summary>
	ObjectRecord GetRecord(GameObject obj)
	{
		ObjectRecord record = null;

		// Check to see if we don't already have an entry for this kind of prefab
		if (free.ContainsKey (obj.name))
		{
			record = free[obj.name];
		}
		else
		{
			record = new ObjectRecord ();
			free[obj.name] = record;
		}

		return record;
	}

	/// <summary>
	/// Callers check the caps first; the name copy lets PoolDestroy find the record, and the
	/// PoolAllocate broadcast passes this pool as its argument.
	/// </summary>
	GameObject InstantiateInPool(GameObject prefab, Vector3 position, Quaternion rotation, ObjectRecord record)
	{
		// Make a new one
		GameObject instance = Object.Instantiate (prefab, position, rotation) as GameObject;

		// Remove the clone modifier so we can locate these easier
		instance.name = prefab.name;
		
		// Make it a child of the manager
		instance.transform.parent = this.transform;

		// Dynamically add functionality to the pooled instance
		if (insertOnAllocationType != null && insertOnAllocationType != string.Empty)
		{
			instance.AddComponent (insertOnAllocationType);
		}

		// Tell it that it was just allocated by the pool - The wake up call is needed sometimes
		instance.BroadcastMessage ("PoolAllocate", this, SendMessageOptions.DontRequireReceiver);
			
		// Mark that we've allocated one more of this guy
		record.allocatedCount++;

		return instance;
	}
	
	/// <summary>
	/// Polls once per frame; the null check skips objects destroyed during the wait, and the
	/// coroutine stops if this component is destroyed.
	/// </summary>
	IEnumerator DelayedPoolDestroy (GameObject obj, float delay)
	{
		float timeStart = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < timeStart+delay)
		{
			yield return null;
		}
		
		if (obj != null)
		{
			PoolDestroy (obj);
		}
	} // DelayedPoolDestroy()
}

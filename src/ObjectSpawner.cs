/*
 * Spawns a random prefab from spawnedObjects at this position when a timer expires, first after
 * delayTime and then after each interval. With a manager assigned, spawning also needs a running
 * game and the manager's consent, and each spawned object is passed to it.
 */
using UnityEngine;

public class ObjectSpawner:MonoBehaviour
{
	private float timer;
	public GameObject[] spawnedObjects;
	public CyberManager manager;
	public float delayTime;
	public float timeBetween;
	public float timeBetweenHigh;

	void Start()
	{
		timer = Time.time + delayTime;
	}
	
	public void Reset()
	{
		timer = Time.time + delayTime;
	}

	
	void Update()
	{
		if( ( manager && timer < Time.time && manager.GameRunning && manager.CanSpawnEnemy( this ) ) || ( manager == null && timer < Time.time ) )
		{
			GameObject go =  Instantiate( spawnedObjects[Random.Range( 0,spawnedObjects.Length )], transform.position, Quaternion.identity ) as GameObject;
			
			if( manager )
			{
				manager.UpdateEnemies( go );
			}
			
			float theTimeBetween;
			
			// A zero or negative timeBetweenHigh means a fixed timeBetween interval, with no
			// random spread.
			if( timeBetweenHigh > 0f )
				theTimeBetween = Random.Range( timeBetween, timeBetweenHigh );
			else
				theTimeBetween = timeBetween;
			
			timer = Time.time + theTimeBetween;
		}
	
	}
}

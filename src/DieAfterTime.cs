/*
 * Destroys its GameObject once lifeTime seconds of scaled game time have passed since Start.
 */
using UnityEngine;

public class DieAfterTime : MonoBehaviour {
    public float lifeTime;
    private float startTime;

	void Start () {
        startTime = Time.time;
	}
	
	void Update () {
        if (Time.time > startTime + lifeTime)
        {
            Destroy(gameObject);
        }
	}
}

/*
 * Moves an enemy straight ahead at a random speed between lowSpeed and highSpeed, aimed at the
 * player with up to angleVariation degrees of random yaw. On a trigger contact it destroys a
 * Health-tagged object, and otherwise destroys itself.
 */
using UnityEngine;

public class UfoEnemy : MonoBehaviour {

	public float highSpeed;
	public float lowSpeed;
	private float speed;
	public float angleVariation;
	
	void Start() {
		speed = Random.Range(lowSpeed, highSpeed);
		transform.LookAt(Singleton<UfoManager>.Instance.player.transform.position, Vector3.up);
		float angle = transform.eulerAngles.y;
		float randomAngle = Random.Range(angle - angleVariation, angle + angleVariation);
		transform.rotation = Quaternion.Euler(0f, randomAngle, 0f);
	}
	
	void Update() {
		transform.Translate(Vector3.forward * (speed / 100f));
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag != "Health") {
			Destroy(gameObject);
		} else {
			Destroy(other.gameObject);
		}
	}
}

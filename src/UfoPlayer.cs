/*
 * Steers the player craft from the first touch outside the GUI and handles its collisions. Without
 * a directionIndicator, holding stops forward motion and turns the craft by rotationSpeed each
 * frame, and releasing resumes movement. With an indicator, holding steps the indicator's yaw
 * every rotationIncrementTime seconds, and releasing turns the craft to match. Contact with
 * Monster or Floor reports a death, and Health is collected for score.
 */
using UnityEngine;

public class UfoPlayer : MonoBehaviour {
	
	public float speed;
	
	public float rotationSpeed;
	public float rotationIncrementTime;
	private float currentRotation;
	
	public GameObject directionIndicator;
	
	public bool toggleDirection;
	
	private bool moveForward = true;
	
	private float timer;
	
	void Update() {
		TouchInput.TouchRecord touch = Singleton<TouchInput>.Instance.GetFirstGameRegionTouch();
		// A null touch fails all three checks, so input changes nothing when no game-region touch
		// exists.
		if(TouchInput.TouchTriggered(touch)) {
			PressedButton();
		} else if(TouchInput.TouchPressed(touch)) {
			HoldingButton();
		} else if(TouchInput.TouchReleased(touch)) {
			ReleasedButton();
		}
		
		if(moveForward) {
			transform.Translate(Vector3.forward * (speed / 100f));
		}
	}
	
	public void HoldingButton() {
		if(directionIndicator == null) {
			moveForward = false;
			currentRotation += rotationSpeed;
			transform.rotation = Quaternion.Euler(transform.eulerAngles.x, currentRotation, transform.eulerAngles.z);
		} else {
			if(rotationIncrementTime > 0f) {
				if(timer < Time.time) {
					currentRotation += rotationSpeed;
					directionIndicator.transform.rotation = Quaternion.Euler(directionIndicator.transform.eulerAngles.x, currentRotation, directionIndicator.transform.eulerAngles.z);
					timer = Time.time + rotationIncrementTime;
				}
			}
		}
	}
	public void ReleasedButton() {
		moveForward = true;
		if(directionIndicator) {
			transform.rotation = Quaternion.Euler(transform.eulerAngles.x, currentRotation, transform.eulerAngles.z);
			directionIndicator.transform.rotation = Quaternion.Euler(directionIndicator.transform.eulerAngles.x, currentRotation, directionIndicator.transform.eulerAngles.z);
		}
	}
	public void PressedButton() {
		// With toggleDirection, each new press reverses the turn direction.
		if(directionIndicator && toggleDirection) {
			rotationSpeed = -rotationSpeed;
			timer = Time.time + rotationIncrementTime;
		}
		// When positive, this replaces the delay set just above, so the first indicator step
		// happens on the next held frame.
		if(rotationIncrementTime > 0f) {
			timer = Time.time;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Monster") {
			Singleton<UfoManager>.Instance.PlayerDied();
		} else if(other.gameObject.tag == "Health") {
			Destroy(other.gameObject);
			Singleton<UfoManager>.Instance.IncrementScore();
		} else if(other.gameObject.tag == "Floor") {
			Singleton<UfoManager>.Instance.PlayerDied();
		}
	}
}

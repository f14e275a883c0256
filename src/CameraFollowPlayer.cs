using UnityEngine;


public class CameraFollowPlayer : MonoBehaviour {
	
	public Transform target;
	
	public float rotationSmoothTimeMin;
	public float rotationSmoothTimeMax;
	private float rotationVelocity = 0.0f;
	
	
	
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	
	public float motionCorrectionTime = 1.0f;
	private Vector3 motionVelocity = Vector3.zero;
	
	void LateUpdate ()
	{
		if (!target)
			return;
		
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		
		// How far apart to we want to be?
		Quaternion currentRotation = Quaternion.AngleAxis(currentRotationAngle, Vector3.up);
		Quaternion wantedRotation = Quaternion.AngleAxis(wantedRotationAngle, Vector3.up);
		float angleDiff = Quaternion.Angle(currentRotation, wantedRotation);
		
		
		// Make sure we adjust the interpolation between the two based on how far away
		// we are - if we're very far away, we should be reaching our camera more quickly
		// to get the right angle.
		float useRotationSmoothTime = rotationSmoothTimeMin;
		if (angleDiff < 90)
		{
			float f = angleDiff / 90;
			useRotationSmoothTime = rotationSmoothTimeMin + (1.0f - f) * (rotationSmoothTimeMax - rotationSmoothTimeMin);
		}
		
		// Now actually interpolate.
		currentRotationAngle = Mathf.SmoothDampAngle(currentRotationAngle,
				wantedRotationAngle, 
				ref rotationVelocity,
				useRotationSmoothTime,
				rotationDamping);
		currentRotation = Quaternion.AngleAxis(currentRotationAngle, Vector3.up);
		
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Set the position of the camera on the x-z plane to the set distance
		Vector3 targOffset = target.position;
		targOffset -= (currentRotation * Vector3.forward) * distance;
		
		
		// Try to stay at the distance we want to stay at
		Vector3 betterPosition = Vector3.SmoothDamp(transform.position, targOffset, ref motionVelocity, motionCorrectionTime);
		
		// Stick the y position of the camera to the target object
		betterPosition.y = target.position.y;

		// Can't get any closer than distance, preserve the angle we've got.
		Vector3 betterPositionDir = (betterPosition - target.position).normalized;
		transform.position = target.position + (betterPositionDir * distance);
		
		
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);		
	}
}

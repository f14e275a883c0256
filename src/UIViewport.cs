using UnityEngine;

/// <summary>
/// Put this script on a camera with rect values that match the desired portion of the screen.
/// This script will then set its rectangle and size at run-time to match the specified world bounds.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Camera that will determine where this camera will be placed and how big it will be.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// Optional ortho camera Y position anchor.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// Optional ortho camera Y position anchor.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// Orthographic size this camera will have when its viewport covers the full screen height.
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	/// <summary>
	/// Initialize the camera reference.
	/// </summary>

    void Start()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Update the camera's scissor rectangle.
	/// </summary>

    void LateUpdate() {
		if (topLeft != null && bottomRight != null) {
			Vector3 topLeftScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottomRightScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);
			Rect rect = new Rect((topLeftScreen.x / Screen.width), (bottomRightScreen.y / Screen.height), (bottomRightScreen.x - topLeftScreen.x) / Screen.width, (topLeftScreen.y - bottomRightScreen.y) / Screen.height );
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}

/*
 * Stand-in for the NGUI user-interface plug-in: labels, sprites, a grid, the UI camera and
 * NGUITools.AddChild, with only the members the scripts call. There is no atlas and nothing is
 * drawn, so a sprite keeps the size it was given.
 */
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	/// Keeps the size: without an atlas there is no native size to go back to.
	public void MakePixelPerfect() { }
}

/// Lays its children out in a row, cellWidth apart, on the frame after repositionNow is set.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 100f;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow)
			return;
		repositionNow = false;
		int i = 0;
		foreach (Transform child in transform)
			child.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
	}
}

public class UICamera : MonoBehaviour
{
	/// The camera of the UICamera component in the scene.
	public static Camera mainCamera {
		get {
			UICamera ui = (UICamera)FindObjectOfType(typeof(UICamera));
			return ui ? ui.camera : null;
		}
	}
}

public static class NGUITools
{
	/// A copy of prefab under parent, on parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab, parent.transform.position, parent.transform.rotation);
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		return go;
	}
}

/// A button's wiring: sends functionName to target when the button is clicked, or pressed, as
/// trigger says.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick)
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void OnPress(bool isPressed)
	{
		if (isPressed && trigger == Trigger.OnPress)
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

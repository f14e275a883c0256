/*
 * On the frame Escape goes down, sends messageSent to recipient; it is not an error if no receiver
 * method exists.
 */
using UnityEngine;

public class RespondToBackKey : MonoBehaviour
{
	public GameObject recipient;
	public string messageSent = "OnClick";

	void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
			recipient.SendMessage( messageSent, null, SendMessageOptions.DontRequireReceiver );
	}
}

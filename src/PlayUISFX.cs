/*
 * When its object receives OnPress, plays one of four UI sounds through the shared UISoundPlayer,
 * chosen by the type field.
 */
using UnityEngine;

public class PlayUISFX : MonoBehaviour
{
	public enum SFXType
	{
		confirm,
		cancel,
		pause,
		unpause
	}

	public SFXType type;
	
	void OnPress()
	{
		switch( type )
		{
			case SFXType.cancel:
				Singleton<UISoundPlayer>.Instance.PlayCancel();
				break;
			case SFXType.confirm:
				Singleton<UISoundPlayer>.Instance.PlayConfirm();
				break;
			case SFXType.pause:
				Singleton<UISoundPlayer>.Instance.PlayPause();
				break;
			case SFXType.unpause:
				Singleton<UISoundPlayer>.Instance.PlayUnpause();
				break;
		}
	}
	
}

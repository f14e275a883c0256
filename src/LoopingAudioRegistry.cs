/*
 * Picks which AudioController may play each looping clip, keeping one holder per clip in a
 * dictionary. IsClosest grants play when the clip has no holder, when the holder is missing, is
 * the asker or is inactive, or when the asker is in listener range and nearer than an in-range
 * holder. A granted asker becomes the holder. ControllerRemoved clears the slot only when the
 * removed controller would still win.
 */
using UnityEngine;

public class LoopingAudioRegistry : Singleton<LoopingAudioRegistry>
{
	private System.Collections.Generic.Dictionary<AudioClip, AudioController> positionalControllers =
		new System.Collections.Generic.Dictionary<AudioClip, AudioController>();

	public bool IsClosest( AudioClip clip, AudioController controller )
	{
		bool playThisOne = false;
		
		// Without an AudioManager nothing is granted and the dictionary is left untouched.
		if( Singleton<AudioManager>.Exists )
		{
			if( positionalControllers.ContainsKey( clip ) )
			{
				AudioController existingController = positionalControllers[clip];
				AudioManager audioManager = Singleton<AudioManager>.Instance;
	
				// An empty, self-held or inactive slot is claimed only if the asker is within its
				// own MaxDistance of the listener; otherwise the slot is set to null so another
				// asker can take it.
				if( existingController == null || existingController == controller || (existingController != null && !existingController.gameObject.activeInHierarchy) )
				{
					if( audioManager.ListenerWithinRange( controller.transform, controller.MaxDistance ) )
						playThisOne = true;
					else
						positionalControllers[clip] = null;
				}
				else if( audioManager.ListenerWithinRange( existingController.transform, existingController.MaxDistance ) )
				{
					if( audioManager.ListenerWithinRange( controller.transform, controller.MaxDistance ) )
					{
						float existingDistance = audioManager.Distance2FromListener( existingController.transform );
						float thisDistance = audioManager.Distance2FromListener( controller.transform );
		
						// A tie keeps the existing holder, because only a strictly smaller
						// distance wins.
						if( thisDistance < existingDistance )
							playThisOne = true;
					}
				}
				else if( audioManager.ListenerWithinRange( controller.transform, controller.MaxDistance ) )
					playThisOne = true;
				else
					positionalControllers[clip] = null;
			}
			else
				playThisOne = true;
				
			if( playThisOne )
				positionalControllers[clip] = controller;
		}
		
		return playThisOne;
	}

	public void ControllerRemoved( AudioClip clip, AudioController controller )
	{
		if( IsClosest( clip, controller ) )
			positionalControllers[clip] = null;
	}
	
}

/*
 * Plays the inspector-assigned AudioSet for confirm, cancel, pause or unpause; PlayUISFX calls it
 * through the shared instance.
 */
using UnityEngine;

public class UISoundPlayer : Singleton<UISoundPlayer>
{
	public AudioSet confirmSFX;
	public AudioSet cancelSFX;
	
	public AudioSet pauseSFX;
	public AudioSet unpauseSFX;

	public void PlayConfirm()
	{
		confirmSFX.Play();
	}

	public void PlayCancel()
	{
		cancelSFX.Play();
	}

	public void PlayPause()
	{
		pauseSFX.Play();
	}
	
	public void PlayUnpause()
	{
		Logger.Log( "play unpause" );
		unpauseSFX.Play();
	}

	
}

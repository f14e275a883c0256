/*
 * Controls one clip's playback through the shared AudioManager, using LoopingAudioRegistry so that
 * only the controller the registry reports as closest positions and plays a looping clip. While
 * time runs, each frame either keeps playback in sync or moves a linear fade forward. While
 * paused, it mutes the loop. A finished fade-out stops the loop and unregisters this controller,
 * and a finished fade-in marks it as playing again.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
	
	public AudioClip clip;
	public float minDistance;
	public float maxDistance;
	
	public bool loop;
	private float currentVolume;
	
	
	private bool 	fading = false;
	/// <summary>
	/// True once this controller has driven the shared loop. Update passes its negation, so the
	/// volume is sent once when the controller first becomes closest and after each pause, and only
	/// the position is updated after that.
	/// </summary>
	private bool 	wasClosest = false;
	private float 	fadeStartTime;
	private float 	fadeStartVolume;
	private bool 	fadeIn;
	public float 	fadeSpeed = 1f;
	private bool 	playing = true;
	
	private bool loopingAudioRegistryAvailable;
	
	public bool fake3Dsound = true;
	public float maxVolume = 1.0f;
	
	public float MaxDistance
	{
		get { return maxDistance; }
	}
	
	// Use this for initialization
	private void Start ()
	{
		fading = false;
		currentVolume = maxVolume;
        // Checked once at Start. Without the registry, SynchronizePlayback and StartFade both do
        // nothing.
        loopingAudioRegistryAvailable = Singleton<LoopingAudioRegistry>.Exists;
	}
	
	private void SynchronizePlayback(bool forceVolumeUpdate)
	{
		if (loop && loopingAudioRegistryAvailable 
            && Singleton<LoopingAudioRegistry>.Instance.IsClosest(clip, this))
		{
			wasClosest = true;
			if (Singleton<AudioManager>.Instance.IsLoopingPlaying(clip) )
			{
				Singleton<AudioManager>.Instance.SetLoopingPosition(clip, transform, minDistance, maxDistance);
				if (forceVolumeUpdate)
				{
					Singleton<AudioManager>.Instance.SetLoopingVolume(clip, currentVolume);
				}
			}
			else
			{
				// A loop that is not playing starts only when the listener is within maxDistance,
				// so far-away controllers stay silent.
				if (Singleton<AudioManager>.Instance.ListenerWithinRange(transform, maxDistance))
				{
					Singleton<AudioManager>.Instance.PlayLooping(clip, currentVolume, 128, null, transform, minDistance, maxDistance);
				}
			}
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (Time.timeScale > 0.0f)
		{
			if (!fading && playing)
			{
				SynchronizePlayback(!wasClosest);	
			}
			else if (fading)
			{
				float targVolume = fadeIn ? maxVolume : 0f;

				// fadeSpeed is the fade's length in seconds. For example, with fadeSpeed 1 and a
				// fade-out from 0.4, at 0.5 s the volume is Lerp(0.4, 0, 0.5) = 0.2.
				if (Time.time < fadeStartTime + fadeSpeed)
				{
					float fraction = Time.time - fadeStartTime;
					currentVolume = Mathf.Lerp(fadeStartVolume, targVolume, fraction / fadeSpeed);

					SynchronizePlayback(true);
				}
				else
				{
					currentVolume = targVolume;
					SynchronizePlayback(true);	
					EndFade();
				}
			}
		}
		else
		{
			// Pausing mutes the shared loop instead of stopping it. Clearing wasClosest makes the
			// volume be sent again when time resumes.
			if (wasClosest && loop && playing)
			{
				Singleton<AudioManager>.Instance.SetLoopingVolume(clip, 0.0f);
				wasClosest = false;
			}
		}
	}
	
	void OnDisable()
	{
		if (loopingAudioRegistryAvailable)
		{
			if (Singleton<LoopingAudioRegistry>.Instance.IsClosest(clip, this))
			{
				Singleton<AudioManager>.Instance.StopLooping(clip);
			}
			Singleton<LoopingAudioRegistry>.Instance.ControllerRemoved(clip, this);
		}
	}

	public void FadeOut()
	{
		Logger.Assert(loop, "Can't fade out non-looping audio clips!");
		//ignore if non looping, already at 0 or in the middle of a fade in progress.
		if (currentVolume != 0f && !fading && loop)
		{
			StartFade(false);
		}
	}

	public void FadeIn()
	{
		Logger.Assert(loop, "Can't fade in non-looping audio clips!");
		//ignore if non looping or currently at maxVolume
		if (currentVolume != maxVolume && !fading && loop)
		{
			StartFade(true);
		}
	}

	/// <summary>
	/// Starts no audio itself. The next Update sync starts it, with the volume forced because
	/// wasClosest is false.
	/// </summary>
	public void Play()
	{
		fading = false;
		playing = true;
		currentVolume = maxVolume;
		wasClosest = false;
	}

	private void StartFade(bool fadeInOut)
	{
		if (loopingAudioRegistryAvailable)
		{
			// When this controller is the one currently playing, the fade starts from the real
			// playing volume instead of the stored value.
			if (Singleton<LoopingAudioRegistry>.Instance.IsClosest(clip, this) && Singleton<AudioManager>.Instance.IsLoopingPlaying(clip))
			{
				currentVolume = Singleton<AudioManager>.Instance.GetLoopingVolume(clip);
			}
			
			fadeStartTime = Time.time;
			fading = true;
			fadeStartVolume = currentVolume;
			fadeIn = fadeInOut;
		}
	}

	private void EndFade()
	{
		fading = false;
		if (!fadeIn)
		{
			// After this, playing is false, so Update stops syncing until Play is called.
			if (Singleton<LoopingAudioRegistry>.Instance.IsClosest(clip, this))
			{
				Singleton<AudioManager>.Instance.StopLooping(clip);
			}
			Singleton<LoopingAudioRegistry>.Instance.ControllerRemoved(clip, this);


			playing = false;
		}
		else
		{
			playing = true;
		}
	}
}

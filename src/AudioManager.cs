using UnityEngine;
using System.Collections.Generic;

public class AudioManager : Singleton<AudioManager>
{
    public enum Audio3DMode
    {
        Real = 0,
        Fake
    }

    public AudioChannelBank audioBank;

    public float ambientFXVolume;


    private GameObject listener;
    private bool soundEnabled = true;
    private bool soundPaused = false;

    private struct LoopingClip
    {
        public AudioClip clip;
        public AudioSource source;
        public float volume;
        public int priority;
    }

    private Dictionary<AudioClip, LoopingClip> loopingClips = new Dictionary<AudioClip, LoopingClip>();

    public Audio3DMode audio3DMode = Audio3DMode.Real;

    // Time tolerance for how close to play the same sound again without collapsing them
    public float collapseTimeTolerance = 0.1f;

    private Dictionary<AudioClip, float> lastPlayedTime = new Dictionary<AudioClip, float>();

    public float AmbientFXVolume
    {
        get { return ambientFXVolume; }
    }

    public AudioChannelBank ChannelBank
    {
        get { return audioBank; }
    }

    public GameObject Listener
    {
        get { return listener; }
    }

    public void PlayOneShot(AudioClip clip, bool collapse)
    {
        PlayOneShot(clip, 1.0f, collapse);
    }

    // Stops any currently playing oneshot and replaces it with this one
    public void PlayOneShot(AudioClip clip, float volume, bool collapse)
    {
        bool validToPlay = ValidToPlay(clip, collapse);

        if (validToPlay && clip != null)
        {
            audioBank.PlayOneShot(clip, volume, 128, null);

            lastPlayedTime[clip] = Time.time;
        }
    }

    // Stops any currently playing oneshot and replaces it with this one. 
    public void PlayOneShot(AudioClip clip, AudioSource source, bool collapse)
    {
        bool validToPlay = ValidToPlay(clip, collapse);

        if (validToPlay && clip != null)
        {
            audioBank.PlayOneShot(clip, source.volume, source.priority, null);

            lastPlayedTime[clip] = Time.time;
        }
    }

    public void PlayOneShot3D(AudioClip clip, float volume, int priority, AudioReverbSettings reverb,
        Transform sourcePosition, float minDistance, float maxDistance, bool collapse)
    {
        bool validToPlay = ValidToPlay(clip, collapse);

        if (validToPlay && clip != null)
        {
            audioBank.PlayOneShot3D(clip, volume, priority, reverb, sourcePosition, minDistance, maxDistance,
                audio3DMode == Audio3DMode.Fake);
            lastPlayedTime[clip] = Time.time;
        }
    }

    public void PlayOneShotWithPriority(AudioClip clip, float volume, bool collapse, int priority)
    {
        bool validToPlay = ValidToPlay(clip, collapse);

        if (validToPlay && clip != null)
        {
            // Stops any currently playing oneshot and replaces it with this one
            audioBank.PlayOneShot(clip, volume, priority, null);

            lastPlayedTime[clip] = Time.time;
        }
    }

    public void PlayOneShotForce(AudioClip clip, float volume)
    {
        if (clip != null)
        {
            // Stops any currently playing oneshot and replaces it with this one
            audioBank.PlayOneShot(clip, volume, 128, null);

            lastPlayedTime[clip] = Time.time;
        }
    }

    // Plays a oneshot with the given reverb settings. If there are no reverb settings, any reverb would be removed
    public void PlayOneShotReverb(AudioClip clip, float volume, AudioReverbSettings reverb, int priority)
    {
        if (clip != null)
        {
            // Stops any currently playing oneshot and replaces it with this one
            audioBank.PlayOneShot(clip, volume, priority, reverb);

            lastPlayedTime[clip] = Time.time;
        }
    }

    public void PlayLooping(AudioClip clip)
    {
        PlayLooping(clip, 1.0f, 128, null, null, 0.0f, 0.0f);
    }

    public void PlayLooping(AudioClip clip, float volume)
    {
        PlayLooping(clip, volume, 128, null, null, 0.0f, 0.0f);
    }

    public void PlayLooping(AudioClip clip, float volume, int priority, AudioReverbSettings reverb,
        Transform position, float minDistance, float maxDistance)
    {
        // Can't play the same clip twice
        if (clip && !loopingClips.ContainsKey(clip))
        {
            LoopingClip loopingClip = new LoopingClip();
            loopingClip.clip = clip;
            loopingClip.volume = volume;
            loopingClip.priority = priority;

            if (soundEnabled && !soundPaused)
            {
                if (position == null)
                {
                    // Two dimensional sound
                    loopingClip.source = audioBank.PlayLooping(clip, volume, priority, reverb);
                }
                else
                {
                    // 3D sound
                    loopingClip.source = audioBank.PlayLooping3D(clip, volume, priority, reverb,
                        position, minDistance, maxDistance, audio3DMode == Audio3DMode.Fake);
                }
            }
            else
            {
                loopingClip.source = null;
            }

            loopingClips[clip] = loopingClip;

        }
    }

    public void StopLooping(AudioClip clip)
    {
        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];

            if (foundClip.source != null)
            {
                audioBank.StopLooping(clip, foundClip.source);
            }

            loopingClips.Remove(clip);
        }
    }

    // Returns the time in the sound file the sound is currently at
    public float GetLoopingTime(AudioClip clip)
    {
        float returnTime = 0.0f;

        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];

            if (foundClip.source != null)
            {
                returnTime = foundClip.source.time;
            }
        }
        return returnTime;
    }

    public float GetLoopingVolume(AudioClip clip)
    {
        float returnVolume = 0.0f;

        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];

            if (foundClip.source != null)
            {
                returnVolume = foundClip.source.volume;
            }
        }
        return returnVolume;
    }

    public void SetLoopingVolume(AudioClip clip, float volume)
    {
        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];

            if (foundClip.source != null)
            {
                audioBank.ChangeChannelVolume(foundClip.source, volume);
            }

            foundClip.volume = volume;
            loopingClips[clip] = foundClip;
        }
    }

    public void SetLoopingPitch(AudioClip clip, float newPitch)
    {
        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];
            AudioSource foundSource = foundClip.source;

            if (foundSource)
            {
                foundSource.pitch = newPitch;
            }
        }
    }

    public void SetLoopingPaused(AudioClip clip, bool paused)
    {
        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];
            AudioSource foundSource = foundClip.source;

            if (foundSource)
            {
                if (paused && foundSource.isPlaying)
                {
                    foundSource.Pause();
                }
                else if (!paused && !foundSource.isPlaying)
                {
                    foundSource.Play();
                }
            }
        }
    }

    public void SetLoopingPosition(AudioClip clip, Transform position, float minDistance, float maxDistance)
    {
        if (clip && loopingClips.ContainsKey(clip))
        {
            LoopingClip foundClip = loopingClips[clip];

            // As long as it has an external position to use for 3D sound
            // it will be auto updated every Update with the new position
            audioBank.ChangeChannelTransform(foundClip.source, position, minDistance, maxDistance);
        }
    }

    public void StopAllLooping()
    {
        // Just go through the first set and tell them to stop
        foreach (KeyValuePair<AudioClip, LoopingClip> entry in loopingClips)
        {
            LoopingClip loopingClip = entry.Value;

            if (loopingClip.source != null)
            {
                audioBank.StopLooping(loopingClip.clip, loopingClip.source);
            }
        }

        loopingClips.Clear();
    }

    public bool IsLoopingPlaying(AudioClip clip)
    {
        bool playing = false;

        if (clip && loopingClips.ContainsKey(clip))
        {
            playing = true;
        }

        return playing;
    }

    // Switches sound on or off and applies that to the channel bank and all looping sounds
    public void ToggleSound()
    {
        soundEnabled = !soundEnabled;
        audioBank.ToggleSound(soundEnabled);

        // The looping records are structs, so they are collected into a new dictionary
        Dictionary<AudioClip, LoopingClip> updatedClips = new Dictionary<AudioClip, LoopingClip>();
        foreach (KeyValuePair<AudioClip, LoopingClip> entry in loopingClips)
        {
            LoopingClip loopingClip = entry.Value;

            if (soundEnabled)
            {
                if (!soundPaused)
                {
                    if (loopingClip.source == null)
                    {
                        // Never got a channel, so start it now
                        loopingClip.source = audioBank.PlayLooping(loopingClip.clip, loopingClip.volume,
                            loopingClip.priority, null);
                    }
                    else
                    {
                        audioBank.ResumeLooping(loopingClip.clip, loopingClip.source);
                    }
                }
            }
            else if (loopingClip.source != null)
            {
                audioBank.PauseLooping(loopingClip.clip, loopingClip.source);
            }

            updatedClips[loopingClip.clip] = loopingClip;
        }
        loopingClips = updatedClips;
    }

    // Pauses or resumes all looping sounds
    public void PauseLoopingSound(bool paused)
    {
        if (soundEnabled && soundPaused != paused)
        {
            Dictionary<AudioClip, LoopingClip> updatedClips = new Dictionary<AudioClip, LoopingClip>();
            foreach (KeyValuePair<AudioClip, LoopingClip> entry in loopingClips)
            {
                LoopingClip loopingClip = entry.Value;

                if (paused)
                {
                    if (loopingClip.source != null)
                    {
                        audioBank.PauseLooping(loopingClip.clip, loopingClip.source);
                    }
                }
                else if (loopingClip.source != null)
                {
                    audioBank.ResumeLooping(loopingClip.clip, loopingClip.source);
                }
                else
                {
                    // Never got a channel, so start it now
                    loopingClip.source = audioBank.PlayLooping(loopingClip.clip, loopingClip.volume,
                        loopingClip.priority, null);
                }

                updatedClips[loopingClip.clip] = loopingClip;
            }
            loopingClips = updatedClips;
        }

        soundPaused = paused;
    }

    // Notification to the audio manager that a channel is playing a looping
    // sound that is being reused
    public void LoopingClipInterrupted(AudioSource source)
    {
        // Only work on looping channels
        if (source != null && source.loop)
        {
            // Find the right record and remove it.
            // I don't tell the channel to stop because it is being reused
            // for another sound
            if (loopingClips.ContainsKey(source.clip))
            {
                loopingClips.Remove(source.clip);
            }
        }
    }

    public bool ListenerWithinRange(Transform source, float maxDistance)
    {
        bool withinRange = false;

        if (listener != null)
        {
            // 3D distance calculation
            float distance = (listener.transform.position - source.position).sqrMagnitude;

            withinRange = distance < maxDistance * maxDistance;
        }
        return withinRange;
    }

    // Returns the squared distance between the game audio listener object and a given game object
    public float Distance2FromListener(Transform source)
    {
        float distance = 0.0f;

        if (listener != null)
        {

            distance = (listener.transform.position - source.position).sqrMagnitude;

            if (audio3DMode == Audio3DMode.Real)
            {
                // 3D distance calculation
                distance = (listener.transform.position - source.position).sqrMagnitude;
            }
            else
            {
                // x difference
                distance = listener.transform.position.x - source.position.x;
                distance *= distance;
            }
        }
        return distance;
    }

    /// <summary>
    /// Find the new audio listener based on the new camera situation
    /// </summary>
    public void FindNewListener()
    {

        listener = null;

        if (!listener && Camera.main)
        {
            listener = Camera.main.gameObject;
        }

        audioBank.Listener = listener;

        Logger.Log(listener + " is listene");

    }

    void Awake()
    {
        soundPaused = false;
    }

    // Use this for initialization
    void Start()
    {
        audioBank.ToggleSound(soundEnabled);

        audioBank.Listener = null;
        FindNewListener();
    }

    private bool ValidToPlay(AudioClip clip, bool collapse)
    {
        bool validToPlay = true;

        // Silently ignore the plays if sound is disabled or if no clip is passed
        if (!soundEnabled || clip == null)
        {
            validToPlay = false;
        }
        else
        {
            if (collapse)
            {
                // Check to see whether the clip has been played too recently
                float lastTime = 0.0f;

                if (lastPlayedTime.TryGetValue(clip, out lastTime))
                {
                    if ((Time.time - lastTime) < collapseTimeTolerance)
                    {
                        // Played within the tolerance of the same clip. Can't play
                        validToPlay = false;
                    }
                }

            }
        }

        return validToPlay;
    }
}

using UnityEngine;
using System.Collections.Generic;


public class AudioChannelBank : SelriRixBehavior
{
    public int m_channelCount = 0;
    public int m_minimumChannelCount = 0;

    private bool m_soundEnabled = false;

    private GameObject m_listener = null;

    [System.Serializable]
    private class ChannelRecord
    {
        public AudioSource channel; // The actual AudioSource that does the playing
        public Vector3 position; // 3D position of the sound
        public float maxVolume;
        public bool wasPlayingBeforePause;
        public Transform transformFor3D;
        public bool externallyAllocated;
    }

    private ChannelRecord[] m_channels;
    private List<ChannelRecord> m_recentlyUsedChannels = new List<ChannelRecord>();
    private List<ChannelRecord> m_channelsIn3D = new List<ChannelRecord>();

    private AudioReverbSettings m_currentReverbSettings = null;

    public GameObject Listener
    {
        set
        {
            m_listener = value;
        }
    }

    public void ToggleSound(bool enabled)
    {
        m_soundEnabled = enabled;

        if (!enabled)
        {
            for (int ii = 0; ii < m_channelCount; ++ii)
            {
                if (!m_channels[ii].channel.loop)
                {
                    m_channels[ii].wasPlayingBeforePause = m_channels[ii].channel.isPlaying;
                    m_channels[ii].channel.Pause();
                }
            }
        }
        else
        {
            for (int ii = 0; ii < m_channelCount; ++ii)
            {
                // Only oneshots are paused. Looping sounds are handled by the audio manager
                if (!m_channels[ii].channel.loop)
                {
                    if (m_channels[ii].wasPlayingBeforePause)
                    {
                        m_channels[ii].channel.Play();
                    }
                }
            }
        }
    }

    public void PlayOneShot(AudioClip clip, float volume, int priority, AudioReverbSettings reverb)
    {
        // Find the best channel for this sound
        ChannelRecord foundChannel = FindFreeChannel(priority);

        if (foundChannel != null)
        {
            PlayOnChannel(clip, foundChannel, volume, priority, reverb);

            // Set looping back to false for oneshots
            foundChannel.channel.loop = false;
        }
        else
        {
            Logger.Log("Skipped " + clip.name + " because there are no free channels!");
        }
    }

    public void PlayOneShot3D(AudioClip clip, float volume, int priority, AudioReverbSettings reverb,
        Transform position, float minDistance, float maxDistance, bool fake3D)
    {
        // Find the best channel for this sound
        ChannelRecord foundChannel = FindFreeChannel(priority);

        if (foundChannel != null)
        {
            PlayOnChannel(clip, foundChannel, volume, priority, reverb);

            // Set looping back to false for oneshots
            foundChannel.channel.loop = false;

            // Play as 3D
            SetAs3D(foundChannel, position, minDistance, maxDistance, fake3D);
        }
        else
        {
            Logger.Log("Skipped " + clip.name + " because there are no free channels!");
        }
    }

    public AudioSource PlayLooping(AudioClip clip, float volume, int priority, AudioReverbSettings reverb)
    {
        // Find the best channel for this sound
        ChannelRecord foundChannel = FindFreeChannel(priority);

        AudioSource foundAudioSource = null;
        if (foundChannel != null)
        {
            PlayOnChannel(clip, foundChannel, volume, priority, reverb);
            foundChannel.channel.loop = true;
            foundAudioSource = foundChannel.channel;
        }
        else
        {
            Logger.Log("Skipped " + clip.name + " because there are no free channels!");
        }
        return foundAudioSource;
    }

    public AudioSource PlayLooping3D(AudioClip clip, float volume, int priority, AudioReverbSettings reverb,
        Transform position, float minDistance, float maxDistance, bool fake3D)
    {
        // Find the best channel for this sound
        ChannelRecord foundChannel = FindFreeChannel(priority);

        AudioSource foundAudioSource = null;
        if (foundChannel != null)
        {
            PlayOnChannel(clip, foundChannel, volume, priority, reverb);
            foundChannel.channel.loop = true;
            foundAudioSource = foundChannel.channel;

            SetAs3D(foundChannel, position, minDistance, maxDistance, fake3D);
        }
        else
        {
            Logger.Log("Skipped " + clip.name + " because there are no free channels!");
        }
        return foundAudioSource;
    }

    public void StopLooping(AudioClip clip, AudioSource source)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            // As a sanity check, only the source the sound was playing on will work
            if (record.channel.clip == clip)
            {
                record.channel.Stop();
                record.channel.loop = false;
                record.wasPlayingBeforePause = false;
            }
        }
        else
        {
            // Didn't find the right channel. This could just be because that channel had been retasked with
            // another sound
        }
    }

    public void PauseLooping(AudioClip clip, AudioSource source)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            // As a sanity check, only the source the sound was playing on will work
            if (record.channel.clip == clip)
            {
                record.channel.Pause();
            }
        }
        else
        {
            // Didn't find the right channel. This could just be because that channel had been retasked with
            // another sound
        }
    }

    public void ResumeLooping(AudioClip clip, AudioSource source)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            // As a sanity check, only the source the sound was playing on will work
            if (record.channel.clip == clip)
            {
                if (!record.channel.isPlaying)
                {
                    record.channel.Play();
                }
            }
        }
        else
        {
            // Didn't find the right channel. This could just be because that channel had been retasked with
            // another sound
        }
    }

    // Gets an audio channel and takes it out of the pool. External users of channels are responsible for calling
    // ReleaseChannel when they are done with the source.
    public AudioSource AllocateChannel(int priority)
    {
        ChannelRecord foundChannel = FindFreeChannel(priority);

        AudioSource foundAudioSource = null;
        if (foundChannel != null)
        {
            ResetChannel(foundChannel, null);
            foundChannel.externallyAllocated = true;
            foundAudioSource = foundChannel.channel;
        }
        return foundAudioSource;
    }

    public void ReleaseChannel(AudioSource source)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            record.channel.Stop();

            record.externallyAllocated = false;
            ResetChannel(record, null);
        }
    }

    public void ChangeChannelTransform(AudioSource source, Transform newTransform, float minDistance, float maxDistance)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            // Only update the transform if we were told to use one
            if (record.transformFor3D)
            {
                record.transformFor3D = newTransform;
            }

            record.position = newTransform.position;

            record.channel.minDistance = minDistance;
            record.channel.maxDistance = maxDistance;
        }
    }

    public void ChangeChannelVolume(AudioSource source, float volume)
    {
        ChannelRecord record = FindChannelBySource(source);

        if (record != null)
        {
            record.maxVolume = volume;
            record.channel.volume = volume;
        }
    }

    private void Awake()
    {
        // Create all the channels
        m_channels = new ChannelRecord[m_channelCount];
        for (int ii = 0; ii < m_channelCount; ++ii)
        {
            GameObject go = new GameObject();
            go.name = "Audio Channel " + ii;
            go.transform.parent = transform;

            m_channels[ii] = new ChannelRecord();
            m_channels[ii].channel = go.AddComponent<AudioSource>();
            m_channels[ii].channel.playOnAwake = false;
            m_channels[ii].channel.loop = false;
            m_channels[ii].channel.rolloffMode = AudioRolloffMode.Linear;

            m_recentlyUsedChannels.Add(m_channels[ii]);
        }

    }

    private ChannelRecord FindFreeChannel(int maxPriority)
    {
        ChannelRecord foundChannel = null;

        // Look at channels based on recency
        for (int ii = 0; ii < m_recentlyUsedChannels.Count; ++ii)
        {
            ChannelRecord record = m_recentlyUsedChannels[ii];
            if (!record.channel.isPlaying && !record.channel.loop
                && !record.externallyAllocated)
            {
                foundChannel = record;
                break;
            }
        }

        // If no sounds are free, find one with a lower priority
        if (foundChannel == null)
        {
            for (int ii = 0; ii < m_recentlyUsedChannels.Count; ++ii)
            {
                ChannelRecord record = m_recentlyUsedChannels[ii];
                if (record.channel.priority > maxPriority
                    && !record.externallyAllocated)
                {
                    foundChannel = record;
                    break;
                }
            }
        }

        if (foundChannel != null)
        {
            if (foundChannel.channel.loop)
            {
                // Reassigning a channel that is currently running a looping sound
                // Tell the audio manager to interrupt it
                AudioManager.Instance.LoopingClipInterrupted(foundChannel.channel);
            }
        }

        return foundChannel;
    }

    private ChannelRecord FindChannelBySource(AudioSource source)
    {
        ChannelRecord foundChannel = null;

        for (int ii = 0; ii < m_channels.Length; ++ii)
        {
            if (m_channels[ii].channel == source)
            {
                foundChannel = m_channels[ii];
                break;
            }
        }
        return foundChannel;
    }

    private ChannelRecord FindChannelByClip(AudioClip clip)
    {
        ChannelRecord foundChannel = null;

        for (int ii = 0; ii < m_channels.Length; ++ii)
        {
            if (m_channels[ii].channel.clip == clip)
            {
                foundChannel = m_channels[ii];
                break;
            }
        }
        return foundChannel;
    }

    private void ResetChannel(ChannelRecord channel, AudioReverbSettings reverb)
    {
        // Put the channel at the end of the recently used list
        m_recentlyUsedChannels.Remove(channel);
        m_recentlyUsedChannels.Add(channel);
        m_channelsIn3D.Remove(channel);

        channel.transformFor3D = null;
        channel.maxVolume = 1.0f;
        channel.position = Vector3.zero;
        channel.wasPlayingBeforePause = m_soundEnabled;

        AudioSource source = channel.channel;
        source.Stop();
        source.volume = 1.0f;
        source.priority = 128;
        source.playOnAwake = false;
        source.loop = false;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.pitch = 1.0f;
        source.pan = 0.0f;
        source.clip = null;

        AudioReverbFilter reverbFilter = source.gameObject.GetComponent<AudioReverbFilter>();
        if (reverb != null)
        {
            // No audio filter attached
            if (reverbFilter == null)
            {
                reverbFilter = source.gameObject.AddComponent<AudioReverbFilter>();
            }
            reverb.WriteToFilter(reverbFilter);
        }
        else
        {
            if (reverbFilter)
            {
                Destroy(reverbFilter);
            }
        }
    }

    private void PlayOnChannel(AudioClip clip, ChannelRecord channel, float volume, int priority, AudioReverbSettings reverb)
    {
        ResetChannel(channel, reverb);

        channel.maxVolume = volume;
        AudioSource source = channel.channel;
        source.volume = volume;
        source.priority = priority;
        source.clip = clip;
        source.Play();
    }

    private void SetAs3D(ChannelRecord channel, Transform position, float minDistance, float maxDistance, bool fake3D)
    {
        channel.position = position.position;

        // If faking 3D, then you don't need to keep checking a transform
        if (fake3D)
        {
            channel.transformFor3D = null;
        }
        else
        {
            channel.transformFor3D = position;
        }

        AudioSource source = channel.channel;
        source.Stop();
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.Play();

        m_channelsIn3D.Add(channel);
    }

    private void Update()
    {

        if (m_soundEnabled)
        {
            // Update the 3D x position of sounds
            int activeIn3DCount = m_channelsIn3D.Count;

            for (int ii = activeIn3DCount - 1; ii >= 0; ii--)
            {
                if (m_channelsIn3D[ii].channel.isPlaying)
                {
                    if (m_channelsIn3D[ii].transformFor3D != null)
                    {
                        m_channelsIn3D[ii].position = m_channelsIn3D[ii].transformFor3D.position;
                        m_channelsIn3D[ii].channel.transform.position = m_channelsIn3D[ii].transformFor3D.position;
                    }
                    else if (m_listener != null)
                    {
                        // Not updating position of source as we are firing
                        // and forgetting. Only update position on manager
                        m_channelsIn3D[ii].channel.transform.position = m_channelsIn3D[ii].position;

                        Fake3DSound(m_channelsIn3D[ii].channel, m_channelsIn3D[ii].position, m_channelsIn3D[ii].maxVolume);
                    }
                }
                else
                {
                    // Remove the channel from the 3D list
                    m_channelsIn3D[ii].channel.transform.position = Vector3.zero;

                    m_channelsIn3D[ii] = m_channelsIn3D[m_channelsIn3D.Count - 1];
                    m_channelsIn3D.RemoveAt(m_channelsIn3D.Count - 1);
                }
            }
        }

    }

    private void Fake3DSound(AudioSource source, Vector3 position, float maxVolume)
    {
        float distance = (position - m_listener.transform.position).sqrMagnitude;

        if (distance < source.maxDistance * source.maxDistance)
        {
            // Within range, so fakes 3D sound
            distance = Mathf.Sqrt(distance);

            // Should sound be reduced in the fixed audio limit (less than minimum distance)
            // By default, there is no fixed audio area
            float baseVolume = 1.0f;

            if (distance > source.minDistance)
            {
                // Inside the audible zone
                float audibleZone = source.maxDistance - source.minDistance;
                baseVolume = 1.0f - (distance - source.minDistance) / audibleZone;
            }
            else
            {
                // Inside the fixed sound zone (if any)
            }

            // Left/Right panning
            // Let right be positive x
            float pan = 1.0f - baseVolume;

            if (position.x < m_listener.transform.position.x)
            {
                // Left
                pan = -pan;
            }

            source.volume = baseVolume * maxVolume;
            source.pan = pan;


        }
        else
        {
            source.volume = 0.0f;
        }

    }


}

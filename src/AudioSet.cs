/*
 * Serializable group of clips that hands out one clip per play, either picked at random or cycled
 * in order, and sends it to the AudioManager as a plain or 3D one-shot. m_index remembers the last
 * pick so CurrentClipLength can report the length of the clip that just played.
 */
using UnityEngine;

[System.Serializable]
public class AudioSet {

	public AudioClip[]	m_clips;
	public Mode			m_mode;
	public float		m_minDistance;
	public float		m_maxDistance;
	public float		m_volume = 1f;
	public int			priority = 128;

	/// <summary>
	/// In random mode the clip last picked; in sequence mode the clip to play next.
	/// </summary>
	private int			m_index;

	public float CurrentClipLength {
        get { 
            float length = 0;
            // The index check skips the lookup if the clip array became shorter than the saved
            // index.
            if(m_clips.Length > 0 && m_index < m_clips.Length) {
                // in sequence mode GetNext has already moved past the clip that plays
                int index = m_mode == Mode.Sequence ? (m_index + m_clips.Length - 1) % m_clips.Length : m_index;
                length = m_clips[index].length;

            }
            return length;
        }
    }

    public AudioClip GetNext() {
        AudioClip next = null;

        // A null or empty clip array yields null, which Play treats as nothing to play.
        if(m_clips != null && m_clips.Length > 0) {
            if(m_mode == Mode.Random)  {
                // The upper bound is exclusive, so any index from 0 to Length - 1 may come up,
                // including the same clip twice in a row.
                m_index = Random.Range(0, m_clips.Length);
                next = m_clips[m_index];
            }
            else if(m_mode == Mode.Sequence) {
                next = m_clips[m_index];
                m_index = (m_index + 1) % m_clips.Length;
            }
        }

        return next;
    }

	public void Play() {
        Play(null);
    }
	
	public void Play(Transform location) {
		AudioClip clip = GetNext();

        if(clip) {
            // Plays without position when no transform is given or both distances are zero;
            // otherwise the sound is positioned using m_minDistance and m_maxDistance.
            if(location == null || (m_minDistance == 0 && m_maxDistance == 0)) {
		        Singleton<AudioManager>.Instance.PlayOneShotWithPriority(clip, m_volume, true, priority);
	        }
	        else {
	        	Singleton<AudioManager>.Instance.PlayOneShot3D(clip, m_volume, priority, null, location, m_minDistance, m_maxDistance, true);
	        }
        }
	}

	/// <summary>
	/// Uses the passed volume instead of m_volume, and goes 3D whenever a location is given, even
	/// with both distances zero.
	/// </summary>
	public void Play(Transform location, float volume, AudioReverbSettings reverb) {
		AudioClip clip = GetNext();

        if(clip) {
            if(location != null) {
                Singleton<AudioManager>.Instance.PlayOneShot3D(clip, volume, priority, reverb, location, m_minDistance, m_maxDistance, true);
        	}
        	else {
        		Singleton<AudioManager>.Instance.PlayOneShotReverb(clip, volume, reverb, priority);
        	}
        }
	}

	public enum Mode {
        Random,
        Sequence
    }
}

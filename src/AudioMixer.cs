/*
 * Crossfades music-style clips between two AudioSources borrowed from the AudioManager's channel
 * bank. One source is the main channel and the other the alternate, and channel1IsMain picks which
 * slot plays which role. Play requests put the new clip on the main channel. In Fade mode the
 * roles swap first, so the old clip keeps playing on the alternate while Update raises the main
 * level toward 1 and lowers the alternate toward 0. Levels are kept as 0 to 1 values per slot and
 * applied to each source as level times maxVolume; sources are allocated on demand and released
 * back to the bank once they stop or fade out.
 */
using UnityEngine;

public class AudioMixer : SelriRixBehavior {
    public float collapseTimeTolerance = 0.1f;
    public float fadeSpeed = 0.5f;

    // Audio channels
    private AudioSource audioChannel1;
    private AudioSource audioChannel2;
    /// <summary>
    /// Flipping this only swaps roles: the sources and their stored levels stay in their slots, so
    /// every getter and setter below reads it to map main and alternate onto slot 1 or 2.
    /// </summary>
    private bool channel1IsMain; // Which channel is the main channel
    /// <summary>
    /// Logical level from 0 to 1 for slot 1, kept even while no source is allocated; the source's
    /// own volume is this times maxVolume.
    /// </summary>
    private float channel1Volume;
    private float channel2Volume;
    private bool paused;
    /// <summary>
    /// Set when Pause halted slot 1's source, or when a play request arrived during a pause, so
    /// Resume knows to start it.
    /// </summary>
    private bool channel1Paused;
    private bool channel2Paused;

    /// <summary>
    /// Changing the ceiling reapplies both stored levels, so a source at level 0.5 goes from 0.3 to
    /// 0.4 when maxVolume moves from 0.6 to 0.8.
    /// </summary>
    public float Volume {
        get { return maxVolume; }
        set {
            maxVolume = value;
            SetMainAudioChannelVolume(GetMainChannelVolume());
            SetAlternateAudioChannelVolume(GetAlternateChannelVolume());
        }
    }

    public float FadeSpeed {
       set { fadeSpeed = value; }
    }

    public float maxVolume = .6f;
    /// <summary>
    /// Passed to the channel bank each time a source is allocated.
    /// </summary>
    public int priority = 128;

    private float lastRealTime;

    // Use this for initialization
    void Start () {
        channel1IsMain = true;
        channel1Volume = 0;
        channel2Volume = 0;
    }

    // Update is called once per frame
    void Update () {
        // Real time lets fades run regardless of Time.timeScale. lastRealTime is updated before
        // the paused check so the first frame after Resume sees one frame's gap, not the whole
        // pause.
        float dt = Time.realtimeSinceStartup - lastRealTime;
        lastRealTime = Time.realtimeSinceStartup;

        // A paused AudioSource reports isPlaying as false, so without this return the checks below
        // would free the paused channels.
        if(paused) {
            return;
        }

        // Fade up current channel
        AudioSource mainChannel = GetMainAudioChannel();

        if(mainChannel != null) {
            float mainVolume = GetMainChannelVolume();

            if(mainChannel.isPlaying && mainVolume < 1) {
                // fadeSpeed is the number of seconds for a full 0-to-1 fade: with 0.5 and a 0.1 s
                // frame the level rises by 0.2, reaching 1 after 0.5 s, and Min clamps the
                // overshoot.
                mainVolume = Mathf.Min(mainVolume + dt / fadeSpeed, 1);
                SetMainAudioChannelVolume(mainVolume);
            }
            else if (mainChannel.isPlaying == false) {
                // A main clip that ended or was stopped gives its source back to the bank; the
                // stored level is left as it was.
                FreeMainChannel();
            }
        }

        // Fade down the other channel
        AudioSource altChannel = GetAlternateAudioChannel();

        if(altChannel != null) {
            float altVolume = GetAlternateChannelVolume();

            if(altChannel.isPlaying && altVolume > 0) {
                altVolume = Mathf.Max(altVolume - dt / fadeSpeed, 0);
                SetAlternateAudioChannelVolume(altVolume);
            }

            // Runs in the same frame the level reaches 0, so a faded-out or finished alternate is
            // stopped, emptied and released at once.
            if(altVolume == 0 || !altChannel.isPlaying) {
                altChannel.Stop();
                altChannel.clip = null;
                FreeAlternateChannel();
            }
        }
    }

    /// <summary>
    /// Reads the main channel's playback position (0 with no main source) before PlayLooping, which
    /// may swap roles. It then applies that position to whichever channel is main afterwards, so
    /// the new clip picks up at the same point.
    /// </summary>
    public void PlayLoopingSync(AudioClip clip, PlayMode mode) {
        float time = GetMainAudioChannel() != null ? GetMainAudioChannel().time : 0.0f;
        PlayLooping(clip, mode);
        GetMainAudioChannel().time = time;
    }

    public void Play(AudioClip clip, PlayMode mode) {
        PlayClip(clip, mode, false);
    }

    public void PlayLooping(AudioClip clip, PlayMode mode) {
        PlayClip(clip, mode, true);
    }

    /// <summary>
    /// Both modes first make sure the current main slot has a source; if the bank gives none, the
    /// request is dropped.
    /// </summary>
    private void PlayClip(AudioClip clip, PlayMode mode, bool loop) {

        if(mode == PlayMode.Immediate) {
            if(AllocateMainChannel()) {
                AudioSource mainChannel = GetMainAudioChannel();

                // A new clip starts at full level, and the same clip that has stopped is
                // restarted. The same clip still playing is left alone, with only its loop flag
                // changed. The alternate channel is not touched and keeps fading out in Update.
                if (mainChannel.clip != clip) {
                    mainChannel.clip = clip;
                    SetMainAudioChannelVolume(1);
                    PlayMainChannel();
                }
                else if (mainChannel.isPlaying == false) {
                    PlayMainChannel();
                    SetMainAudioChannelVolume(1);
                }

                GetMainAudioChannel().loop = loop;
            }
        }
        else if(mode == PlayMode.Fade) {
            if(AllocateMainChannel()) { // Make sure we have a channel to play on
                AudioSource mainChannel = GetMainAudioChannel();
                AudioSource altChannel = GetAlternateAudioChannel();

                // When main already holds this clip nothing changes, not even the loop flag.
                if(mainChannel.clip != clip) {
                    // Swap channels if we're playing on the other channel and its not completely faded down
                    if(altChannel != null && altChannel.clip == clip && GetAlternateChannelVolume() < 1) {
                        SwapChannels();
                        if(altChannel.isPlaying == false) {
                            PlayMainChannel();
                        }

                        // altChannel still points at the source that was alternate before the
                        // swap, which is now main.
                        altChannel.loop = loop;
                    }
                    else {
                        // The old main becomes the alternate and fades out. The new main slot
                        // reuses any source it still holds, replacing whatever older clip was
                        // fading there, or takes one from the bank.
                        SwapChannels();

                        if(AllocateMainChannel()) {
                            mainChannel = GetMainAudioChannel();
                            mainChannel.clip = clip;
                            PlayMainChannel();

                            // Starts silent; Update raises it by dt / fadeSpeed each frame.
                            SetMainAudioChannelVolume(0);
                            mainChannel.loop = loop;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An Immediate stop, or any stop while paused, halts the main channel at once, and the next
    /// Update releases its source.
    /// </summary>
    public void Stop(PlayMode mode) {
        if(mode == PlayMode.Immediate || paused) {
            StopMainChannel();
        }
        else if(mode == PlayMode.Fade) {
            // A Fade stop clears the alternate immediately, then swaps so the playing clip becomes
            // the alternate and fades down. The new main slot is empty or holds a stopped source,
            // which the next Update releases.
            StopAlternateChannel();
            SetAlternateAudioChannelVolume(0);
            SwapChannels();
        }

        // Clearing paused also makes a later Resume do nothing.
        paused = false;
    }

    private void SwapChannels() {
        channel1IsMain = !channel1IsMain;
    }

    private AudioSource GetMainAudioChannel() {
        AudioSource mainChannel = audioChannel1;
        if(channel1IsMain == false) {
            mainChannel = audioChannel2;
        }

        return mainChannel;
    }

    private AudioSource GetAlternateAudioChannel() {
        AudioSource altChannel = audioChannel2;
        if(channel1IsMain == false) {
            altChannel = audioChannel1;
        }

        return altChannel;
    }

    private void StopMainChannel() {
        if(GetMainAudioChannel() != null) {
            GetMainAudioChannel().Stop();
            GetMainAudioChannel().clip = null;
        }
    }

    private void StopAlternateChannel() {
        if(GetAlternateAudioChannel() != null) {
            GetAlternateAudioChannel().Stop();
            GetAlternateAudioChannel().clip = null;
        }
    }

    private void SetMainAudioChannelVolume(float volume) {
        if(channel1IsMain == false) {
            channel2Volume = volume;

            if(audioChannel2 != null) {
                audioChannel2.volume = volume * maxVolume;
            }
        }
        else {
            channel1Volume = volume;

            if(audioChannel1 != null) {
                audioChannel1.volume = volume * maxVolume;
            }
        }
    }

    private void SetAlternateAudioChannelVolume(float volume) {
        if(channel1IsMain == false) {
            channel1Volume = volume;

            if(audioChannel1 != null) {
                audioChannel1.volume = volume * maxVolume;
            }
        }
        else {
            channel2Volume = volume;

            if(audioChannel2 != null) {
                audioChannel2.volume = volume * maxVolume;
            }
        }
    }

    private float GetMainChannelVolume() {
        float mainVolume = channel1Volume;
        if(channel1IsMain == false) {
            mainVolume = channel2Volume;
        }

        return mainVolume;
    }

    private float GetAlternateChannelVolume() {
        float altVolume = channel2Volume;
        if(channel1IsMain == false) {
            altVolume = channel1Volume;
        }

        return altVolume;
    }

    // Take into account paused
    private void PlayMainChannel() {
        // While paused the source is not started; the slot's paused flag is set instead so Resume
        // plays it.
        if(paused == false) {
            AudioSource mainChannel = GetMainAudioChannel();
            mainChannel.Play();
        }
        else {
            if (channel1IsMain) channel1Paused = true;
            else channel2Paused = true;
        }
    }

    /// <summary>
    /// Repeated calls are ignored; only sources that were playing are paused and flagged.
    /// </summary>
    public void Pause() {
        if(paused == false) {
            paused = true;

            channel1Paused = audioChannel1 != null && audioChannel1.isPlaying;
            if(channel1Paused) {
                audioChannel1.Pause();
            }

            channel2Paused = audioChannel2 != null && audioChannel2.isPlaying; 
            if(channel2Paused) {
                audioChannel2.Pause();
            }
        }
    }

    /// <summary>
    /// Starts again only the sources flagged by Pause or by a play request during the pause, then
    /// clears the flags.
    /// </summary>
    public void Resume() {
        if(paused) {
            paused = false;

            if(channel1Paused) {
                audioChannel1.Play();
            }

            if(channel2Paused) {
                audioChannel2.Play();
            }

            channel2Paused = channel1Paused = false;
        }
    }

    /// <summary>
    /// Fills the main slot from the bank only if it is empty, and reports whether the slot now
    /// holds a source.
    /// </summary>
    private bool AllocateMainChannel() {
        bool allocated = false;

        if(channel1IsMain) {
            if(audioChannel1 == null) {
                audioChannel1 = Singleton<AudioManager>.Instance.ChannelBank.AllocateChannel(priority);
            }
            allocated = audioChannel1 != null;
        }
        else {
            if(audioChannel2 == null) {
                audioChannel2 = Singleton<AudioManager>.Instance.ChannelBank.AllocateChannel(priority);
            }
            allocated = audioChannel2 != null;
        }

        return allocated;
    }

    /// <summary>
    /// Returns the source to the bank and empties the slot; the slot's stored level is kept.
    /// </summary>
    private void FreeMainChannel() {
        if(channel1IsMain && audioChannel1 != null) {
            Singleton<AudioManager>.Instance.ChannelBank.ReleaseChannel(audioChannel1);
            audioChannel1 = null;
        }
        else if(channel1IsMain == false && audioChannel2 != null) {
            Singleton<AudioManager>.Instance.ChannelBank.ReleaseChannel(audioChannel2);
            audioChannel2 = null;
        }
    }

    private void FreeAlternateChannel() {
        if(channel1IsMain == false && audioChannel1 != null) {
            Singleton<AudioManager>.Instance.ChannelBank.ReleaseChannel(audioChannel1);
            audioChannel1 = null;
        }
        else if(channel1IsMain && audioChannel2 != null) {
            Singleton<AudioManager>.Instance.ChannelBank.ReleaseChannel(audioChannel2);
            audioChannel2 = null;
        }
    }

    /// <summary>
    /// Fade crossfades through the alternate channel; Immediate replaces the main clip at full
    /// level.
    /// </summary>
    public enum PlayMode {
        Fade = 0,
        Immediate = 1
    }
}

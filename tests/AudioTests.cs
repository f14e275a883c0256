/*
 * Runs the audio library inside the game's scene. Each test starts the game, steps one frame and
 * takes the AudioManager singleton, then plays silent clips of chosen lengths and steps frames.
 * Checks read the printed "Audio: name" lines, and the volume, pan, position and playing state of
 * the scene AudioSource that holds a clip. Helpers build clips, find the source playing a clip and
 * place empty objects as sound positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The audio library on the Cyber game's scene: an AudioManager with eight channels, listening
/// from the main camera.
public abstract class AudioTest : EngineTest
{
	protected readonly AudioManager manager;

	protected AudioTest()
	{
		Game.Start("cyber");
		// The singleton is read only after a first frame has been stepped, so every test starts
		// from the scene as it stands after that frame.
		Frames(1);
		manager = Singleton<AudioManager>.Instance;
	}

	/// <summary>
	/// Mono, 44100 Hz, not streamed: the sample count is seconds times 44100, so 10 s gives 441000
	/// samples, and the int cast truncates any fraction of a sample.
	/// </summary>
	protected static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	/// <summary>
	/// Takes the first scene object whose AudioSource holds this clip; objects without one fail the
	/// bool test on s. A null result means the clip has left every channel, and several tests rely
	/// on that.
	/// </summary>
	protected static AudioSource SourceOf(AudioClip clip)
	{
		return EngineHost.SceneObjects().Select(o => o.GetComponent<AudioSource>()).FirstOrDefault(s => s && s.clip == clip);
	}

	/// <summary>
	/// A bare object left in the scene, used as a 3D sound position or as the host for a
	/// controller.
	/// </summary>
	protected static Transform At(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return go.transform;
	}
}

public class AudioManagerTests : AudioTest
{
	[Fact]
	public void OneShotsCollapseAndStealChannelsByPriority()
	{
		AudioClip beep = Clip("beep", 1f);
		manager.PlayOneShot(beep, true);
		// The same clip asked for twice in one frame plays once.
		manager.PlayOneShot(beep, true);
		Assert.Equal(1, Times("Audio: beep"));
		// Six frames later the clip may play again. The forced call also plays, which makes three
		// beeps in all.
		Frames(6);
		manager.PlayOneShot(beep, true);
		manager.PlayOneShotForce(beep, 1f);
		Assert.Equal(3, Times("Audio: beep"));

		// The three one-second beeps are still sounding here, so together with five ten-second
		// clips they fill eight channels, and long5 finds none free.
		for (int i = 0; i < 6; i++)
			manager.PlayOneShot(Clip("long" + i, 10f), false);
		Assert.Contains("Skipped long5 because there are no free channels!", Output);
		// With every channel busy, priority 200 displaces nothing, while priority 0 takes a
		// channel over.
		manager.PlayOneShotWithPriority(Clip("minor", 1f), 1f, false, 200);
		Assert.Contains("Skipped minor because there are no free channels!", Output);
		manager.PlayOneShotWithPriority(Clip("urgent", 1f), 1f, false, 0);
		Assert.Contains("Audio: urgent", Output);

		AudioSet set = new AudioSet { m_clips = new[] { Clip("one", 1f), Clip("two", 2f) }, m_mode = AudioSet.Mode.Sequence };
		// Sequence mode starts with the first listed clip, so the current length is one's 1 s.
		set.Play();
		Assert.Equal(1f, set.CurrentClipLength);
	}

	[Fact]
	public void ThreeDSoundsFollowTheirSourceAndFakeOnesPan()
	{
		Vector3 listener = manager.Listener.transform.position;
		Transform source = At("source", listener + new Vector3(-5f, 0f, 0f));
		// The source sits 5 units left of the listener, halfway between minDistance 1 and
		// maxDistance 9, and the test expects pan -0.5 and volume 0.5 to one decimal.
		manager.audio3DMode = AudioManager.Audio3DMode.Fake;
		AudioClip fake = Clip("fake", 5f);
		manager.PlayOneShot3D(fake, 1f, 250, null, source, 1f, 9f, false);
		Frames(1);
		Assert.Equal(-0.5f, SourceOf(fake).pan, 1);
		Assert.Equal(0.5f, SourceOf(fake).volume, 1);

		manager.audio3DMode = AudioManager.Audio3DMode.Real;
		AudioClip real = Clip("real", 5f);
		manager.PlayOneShot3D(real, 1f, 128, null, source, 1f, 9f, false);
		// In Real mode the channel's source object moves with the transform, so after one frame it
		// stands at the new position.
		source.position = new Vector3(3f, 2f, 1f);
		Frames(1);
		Assert.Equal(source.position, SourceOf(real).transform.position);

		// A 2D sound that takes the channel over while the 3D one plays is not faked as 3D.
		AudioClip plain = null;
		for (int i = 0; i < 10 && SourceOf(fake) != null; i++)
			manager.PlayOneShot(plain = Clip("plain" + i, 5f), 0.7f, false);
		Frames(1);
		Assert.Equal(0.7f, SourceOf(plain).volume);
		Assert.Equal(0f, SourceOf(plain).pan);
	}

	[Fact]
	public void LoopsTakeVolumePitchPositionAndPauseTogether()
	{
		AudioClip music = Clip("music", 10f);
		AudioClip hum = Clip("hum", 10f);
		manager.PlayLooping(music, 0.5f);
		manager.SetLoopingVolume(music, 0.8f);
		manager.SetLoopingPitch(music, 2f);
		Frames(30);
		// The volume set after the start replaces the 0.5 start volume. With pitch 2, 30 frames of
		// 1/60 s (0.5 s) advance the clip by 1 s.
		Assert.Equal(0.8f, manager.GetLoopingVolume(music));
		Assert.Equal(1f, manager.GetLoopingTime(music), 2);

		Transform first = At("first", new Vector3(1f, 0f, 0f)), second = At("second", new Vector3(2f, 0f, 0f));
		manager.PlayLooping(hum, 1f, 128, null, first, 1f, 10f);
		// The loop starts at first, then is moved to follow second.
		manager.SetLoopingPosition(hum, second, 1f, 10f);
		Frames(1);
		Assert.Equal(second.position, SourceOf(hum).transform.position);

		// Pause and resume act on every loop at once.
		manager.PauseLoopingSound(true);
		Assert.False(SourceOf(music).isPlaying || SourceOf(hum).isPlaying);
		manager.PauseLoopingSound(false);
		Assert.True(SourceOf(music).isPlaying && SourceOf(hum).isPlaying);
		manager.StopAllLooping();
		Assert.False(manager.IsLoopingPlaying(music) || SourceOf(music).isPlaying || SourceOf(hum).isPlaying);
	}

	[Fact]
	public void ToggleSoundSwitchesSoundOffAndOn()
	{
		AudioClip music = Clip("music", 10f);
		AudioClip beep = Clip("beep", 1f);
		manager.PlayLooping(music);
		AudioSource source = SourceOf(music);

		// Switching sound off pauses the loop and silences one-shots, so no beep line is printed.
		// The second toggle resumes the loop and lets one-shots play again.
		manager.ToggleSound();
		Assert.False(source.isPlaying);
		manager.PlayOneShot(beep, false);
		Assert.DoesNotContain("Audio: beep", Output);

		manager.ToggleSound();
		Assert.True(source.isPlaying);
		manager.PlayOneShot(beep, false);
		Assert.Contains("Audio: beep", Output);
	}

	[Fact]
	public void PausingAPausedLoopKeepsItPaused()
	{
		AudioClip music = Clip("music", 10f);
		manager.PlayLooping(music);
		AudioSource source = SourceOf(music);
		manager.SetLoopingPaused(music, true);
		// A second pause does not stack, so one unpause is enough to resume.
		manager.SetLoopingPaused(music, true);
		Assert.False(source.isPlaying);
		manager.SetLoopingPaused(music, false);
		Assert.True(source.isPlaying);
	}
}

public class AudioMixerTests : AudioTest
{
	[Fact]
	public void CrossFadesStopsPausesAndResumes()
	{
		// The mixer is added to the scene's Audio object, and a frame is stepped before it is
		// used.
		AudioMixer mixer = Game.Find("Audio").AddComponent<AudioMixer>();
		Frames(1);
		AudioClip first = Clip("first", 60f), second = Clip("second", 60f);
		mixer.PlayLoopingSync(first, AudioMixer.PlayMode.Fade);
		Frames(1);
		// One frame into the fade-in the volume is still tiny. Forty frames later it has reached
		// the mixer's full 0.6.
		Assert.InRange(SourceOf(first).volume, 0.01f, 0.1f);
		Frames(40);
		Assert.Equal(0.6f, SourceOf(first).volume, 3);

		mixer.PlayLooping(second, AudioMixer.PlayMode.Fade);
		// Fifteen frames into the cross-fade, the outgoing clip has fallen to between 0.2 and 0.4.
		Frames(15);
		Assert.InRange(SourceOf(first).volume, 0.2f, 0.4f);

		// Time spent paused does not count toward the fade.
		mixer.Pause();
		Assert.False(SourceOf(second).isPlaying);
		Frames(30);
		mixer.Resume();
		Assert.True(SourceOf(second).isPlaying);
		Frames(1);
		// The outgoing volume is still in range after 30 paused frames, so the fade resumes from
		// where it stopped.
		Assert.InRange(SourceOf(first).volume, 0.15f, 0.4f);
		Frames(30);
		// The faded-out clip's source is gone, and the new clip is at full volume.
		Assert.Null(SourceOf(first));
		Assert.Equal(0.6f, SourceOf(second).volume, 3);

		mixer.Stop(AudioMixer.PlayMode.Immediate);
		Assert.Null(SourceOf(second));

		// Play, unlike PlayLooping, leaves loop off. Setting Volume applies at once to the clip
		// that is playing.
		mixer.Play(first, AudioMixer.PlayMode.Immediate);
		Assert.Equal(0.6f, SourceOf(first).volume, 3);
		Assert.False(SourceOf(first).loop);
		mixer.Volume = 0.3f;
		Assert.Equal(0.3f, SourceOf(first).volume, 3);
		mixer.Stop(AudioMixer.PlayMode.Fade);
		Frames(40);
		Assert.Null(SourceOf(first));
	}
}

public class AudioControllerTests : AudioTest
{
	AudioController Controller(string name, Vector3 offset, AudioClip clip)
	{
		// The controller sits at offset from the listener and plays the clip looped, at full level
		// at 1 unit and fading out by 20 units.
		AudioController controller = At(name, manager.Listener.transform.position + offset).gameObject.AddComponent<AudioController>();
		controller.clip = clip;
		controller.loop = true;
		controller.minDistance = 1f;
		controller.maxDistance = 20f;
		return controller;
	}

	[Fact]
	public void TheClosestControllerPlaysTheLoopAndFades()
	{
		AudioClip hum = Clip("hum", 2f);
		AudioController near = Controller("near", new Vector3(3f, 0f, 0f), hum);
		AudioController far = Controller("far", new Vector3(8f, 0f, 0f), hum);
		// Both controllers share one clip, so only one loop plays, placed at the nearer
		// controller: 3 units against 8.
		Frames(2);
		Assert.True(manager.IsLoopingPlaying(hum));
		Assert.Equal(near.transform.position, SourceOf(hum).transform.position);

		// Moving far to 1 unit makes it the nearer one, and two frames later the loop has jumped
		// there.
		far.transform.position = manager.Listener.transform.position + new Vector3(1f, 0f, 0f);
		Frames(2);
		Assert.Equal(far.transform.position, SourceOf(hum).transform.position);

		// Thirty frames into the fade-out the loop is around half volume. Forty frames later it
		// has stopped.
		far.FadeOut();
		near.FadeOut();
		Frames(30);
		Assert.InRange(manager.GetLoopingVolume(hum), 0.3f, 0.7f);
		Frames(40);
		Assert.False(manager.IsLoopingPlaying(hum));

		// The fade-in restarts the loop within two frames and ends at maxVolume rather than at 1.
		near.maxVolume = 0.5f;
		near.FadeIn();
		Frames(2);
		Assert.True(manager.IsLoopingPlaying(hum));
		Frames(60);
		Assert.Equal(0.5f, manager.GetLoopingVolume(hum));
		Assert.Empty(EngineHost.exceptions);
	}
}

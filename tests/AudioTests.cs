using System.Linq;
using UnityEngine;
using Xunit;

public class AudioManagerTests : EngineTest
{
	AudioManager manager;

	public AudioManagerTests()
	{
		Scene(() => {
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			GameObject audio = new GameObject("Audio");
			AudioChannelBank bank = audio.AddComponent<AudioChannelBank>();
			bank.m_channelCount = 3;
			manager = audio.AddComponent<AudioManager>();
			manager.audioBank = bank;
		});
		Frames(1);
	}

	static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static AudioSource SourceOf(AudioClip clip)
	{
		return EngineHost.SceneObjects().Select(o => o.GetComponent<AudioSource>()).First(s => s && s.clip == clip);
	}

	[Fact]
	public void ToggleSoundSwitchesSoundOffAndOn()
	{
		AudioClip music = Clip("music", 10f);
		AudioClip beep = Clip("beep", 1f);
		manager.PlayLooping(music);
		AudioSource source = SourceOf(music);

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
		manager.SetLoopingPaused(music, true);
		Assert.False(source.isPlaying);
		manager.SetLoopingPaused(music, false);
		Assert.True(source.isPlaying);
	}
}

using UnityEngine;
using Xunit;
using LiftOff.Defs;

// The sound system: the sounds that scene 0's "Sound Mod Manager" describes, played by name through SoundManager.
[Collection("Engine")]
public class SoundTests
{
	readonly AudioClip beep;

	public SoundTests()
	{
		GameReset.NewSave();
		GameReset.OwnResources(("Sounds/beep.wav", ""), ("Sounds/tune.wav", ""));
		beep = (AudioClip)Resources.Load("Sounds/beep", typeof(AudioClip));
		beep.length = 0.5f;

		// scene 0: the mod manager with one entry a sound
		GameObject mod = new GameObject("Sound Mod Manager");
		AddEntry(mod, "snd_beep", SoundModEntry.sfx_type.ONESHOT_SFX, "Sounds/beep", false);
		AddEntry(mod, "bgm_test", SoundModEntry.sfx_type.LEVEL_MUSIC, "Sounds/tune", true);
		mod.AddComponent<SoundModManager>();
		Engine.Step();
	}

	static void AddEntry(GameObject mod, string name, SoundModEntry.sfx_type type, string clip, bool looping)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = mod.transform;
		SoundModEntry entry = child.AddComponent<SoundModEntry>();
		entry.audio_sfx_name = name;
		entry.type = type;
		entry.looping = looping;
		entry.volume_min = entry.volume_max = 0.5f;
		entry.clip_paths_layer1[0] = clip;
	}

	[Fact]
	public void ASoundOfTheModManagerPlaysByNameAndFinishesOverFrames()
	{
		Assert.Null(GameObject.FindGameObjectWithTag(Tag.SoundModManager));

		SFX sfx = SoundManager.instance.createNewSFX("snd_beep", false);
		Assert.False(sfx.has_started);
		sfx.playSFX();
		AudioSource source = sfx.GetComponent<AudioSource>();
		Assert.Same(beep, source.clip);
		Assert.True(source.isPlaying);
		Assert.Equal(0.5f * OptionSettings.instance.SFXVolume, source.volume, 4);

		Engine.Step();
		SoundManager.instance.pauseAllAudio();
		Assert.True(sfx.IsPaused);
		Engine.Run(30);
		Assert.False(sfx.finished);
		SoundManager.instance.resumeAllAudio();
		Assert.False(sfx.IsPaused);
		Engine.Run(30);
		Assert.True(sfx.finished);
		Assert.True(sfx.isSFXDonePlaying());

		// the manager and what it knows outlive the scene
		SoundManager manager = SoundManager.instance;
		Application.LoadLevel(0);
		Engine.Step();
		Assert.True(manager == SoundManager.instance);
		SFX again = SoundManager.instance.createNewSFX("snd_beep", false);
		again.playSFX();
		Engine.Step();
		Assert.True(again.GetComponent<AudioSource>().isPlaying);
		SoundManager.instance.stopAllAudio(true, true);
		Assert.True(again.finished);
		Engine.Step();
		Assert.True(again == null);
	}

	[Fact]
	public void AnUnknownNamePlaysNothingAndIsGoneWhenDone()
	{
		SFX sfx = SoundManager.instance.createNewSFX(new GameObject("target").transform, "snd_no_such_sound", true);

		Assert.NotNull(sfx);
		Assert.True(sfx.has_started);
		Assert.True(sfx.finished);
		Assert.Null(sfx.GetComponent<AudioSource>());
		Engine.Step();
		Assert.True(sfx == null);
	}

	[Fact]
	public void TheMusicPausesStopsAndIsStartedAgain()
	{
		SoundManager.instance.setMusic("bgm_test");
		Assert.False(SoundManager.instance.isMusicPlaying());
		SoundManager.instance.playMusic();
		Assert.True(SoundManager.instance.isMusicPlaying());

		OptionSettings.instance.MusicVolume = 0.25f;
		Engine.Step();
		AudioSource music = SoundManager.instance.sound_manager.GetComponentInChildren<SFX>().GetComponent<AudioSource>();
		Assert.Equal(0.5f * 0.25f, music.volume, 4);

		SoundManager.instance.PauseAudio(eTypeSFX.eTypeSFX_MusicRound);
		Assert.False(music.isPlaying);
		SoundManager.instance.ResumeAudio(eTypeSFX.eTypeSFX_MusicRound);
		Assert.True(music.isPlaying);

		SFX beep_sfx = SoundManager.instance.createNewSFX("snd_beep", false);
		beep_sfx.playSFX();
		SoundManager.instance.stopAllAudio(true, false);
		Assert.True(beep_sfx.finished);
		Assert.True(SoundManager.instance.isMusicPlaying());

		SoundManager.instance.stopMusic(false);
		Assert.False(SoundManager.instance.isMusicPlaying());
		SoundManager.instance.checkMusicPlaying();
		Assert.True(music.isPlaying);
	}
}

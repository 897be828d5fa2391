/*
 * Tests the sound system by booting the title through HostTests.Boot and driving SoundManager
 * across engine frames. Effects are made by name with createNewSFX, then played, paused, resumed
 * and stopped, and the test checks whether they finish or are destroyed. Music is checked for
 * looping, for following OptionSettings.MusicVolume, and for being started again by
 * checkMusicPlaying. The "Engine" collection keeps these tests from running in parallel with
 * others in it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using LiftOff.Defs;

// The sound system: the sounds that scene 0's "Sound Mod Manager" describes (the host's table), played by name
// through SoundManager.
[Collection("Engine")]
public class SoundTests
{
	// The title, booted from scene 0, knows every sound it plays and plays its music looping.
	[Fact]
	public void TheTitlePlaysItsMusicLoopingAndKnowsItsSounds()
	{
		// Console output is captured during boot so the check below can look for the "no sound
		// named" text; finally restores it even if boot throws.
		var stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { HostTests.Boot(); }
		finally { Console.SetOut(stdout); }

		Assert.DoesNotContain("no sound named", log.ToString());
		// Single finds the music and also fails unless exactly one source is playing after boot.
		AudioSource music = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Single(s => s.isPlaying);
		Assert.Equal("bgm04", music.clip.name);
		Assert.True(music.loop);
	}

	[Fact]
	public void ASoundOfTheModManagerPlaysByNameAndFinishesOverFrames()
	{
		HostTests.Boot();
		Assert.Null(GameObject.FindGameObjectWithTag(Tag.SoundModManager));

		SFX sfx = SoundManager.instance.createNewSFX("snd_land", false);
		Assert.False(sfx.has_started);
		sfx.playSFX();
		AudioSource source = sfx.GetComponent<AudioSource>();
		Assert.Same(Resources.Load("Sounds/snd_land", typeof(AudioClip)), source.clip);
		Assert.True(source.isPlaying);
		Assert.Equal(OptionSettings.instance.SFXVolume, source.volume, 4);

		Engine.Step();
		SoundManager.instance.pauseAllAudio();
		Assert.True(sfx.IsPaused);
		// Thirty frames while paused leave the effect unfinished, but thirty more after resuming
		// finish it, so a pause holds its progress.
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
		// The checks use == instead of Assert.Same because Unity's equality reports a destroyed
		// object as null, as the check at the end relies on.
		Assert.True(manager == SoundManager.instance);
		SFX again = SoundManager.instance.createNewSFX("snd_land", false);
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
		GameReset.NewSave();
		SFX sfx = SoundManager.instance.createNewSFX(new GameObject("target").transform, "snd_no_such_sound", true);

		Assert.NotNull(sfx);
		Assert.True(sfx.has_started);
		Assert.True(sfx.finished);
		Assert.Null(sfx.GetComponent<AudioSource>());
		Engine.Step();
		Assert.True(sfx == null);
	}

	// The title's music.
	[Fact]
	public void TheMusicPausesStopsAndIsStartedAgain()
	{
		HostTests.Boot();
		Assert.True(SoundManager.instance.isMusicPlaying());

		OptionSettings.instance.MusicVolume = 0.25f;
		Engine.Step();
		AudioSource music = GameObject.Find("bgm04").GetComponent<AudioSource>();
		Assert.Equal(0.25f, music.volume, 4);

		SoundManager.instance.PauseAudio(eTypeSFX.eTypeSFX_MusicRound);
		Assert.False(music.isPlaying);
		SoundManager.instance.ResumeAudio(eTypeSFX.eTypeSFX_MusicRound);
		Assert.True(music.isPlaying);

		SFX land = SoundManager.instance.createNewSFX("snd_land", false);
		land.playSFX();
		// Stopping with false as the second argument ends the effect but leaves the music playing.
		SoundManager.instance.stopAllAudio(true, false);
		Assert.True(land.finished);
		Assert.True(SoundManager.instance.isMusicPlaying());

		SoundManager.instance.stopMusic(false);
		Assert.False(SoundManager.instance.isMusicPlaying());
		// Music stopped with stopMusic(false) is started again here.
		SoundManager.instance.checkMusicPlaying();
		Assert.True(music.isPlaying);
	}
}

/*
 * Drives AudioManager through its public Play and StopSoundEffect calls and the preference setter,
 * then reads its private static fields (the sound-effect channel array and the ambient music
 * source) by reflection to check the outcome. The first test checks which clip each effect index
 * loads, before and after LoadUIAudio replaces the clips. The second checks that two effects get
 * two separate channels. The third checks that music starts at the saved volume and follows later
 * changes. Every test first calls ProfileTests.Begin so the game and its sound table are loaded
 * before any index is played.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
	/// <summary>
	/// Looks the field up by name among AudioManager's non-public statics; a wrong name makes
	/// GetField return null, so the test fails here with a NullReferenceException rather than at an
	/// assertion.
	/// </summary>
	static T Private<T>(string name)
	{
		return (T)typeof(AudioManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void EachEventPlaysTheSoundItNames()
	{
		ProfileTests.Begin();	// the game table is loaded
		var events = new (int index, string clip)[] {
			(1, "Block_Tap_01"), (2, "Block_PushPull_Loop"), (4, "NewHighScore_level2"), (7, "NewHighScore_level1"),
			(9, "Congratulations_01"), (12, "Congratulations_04"), (13, "CoinsDropping"), (17, "Block_DropOnTop_01"),
			(32, "Achievement"), (33, "Camera_Shutter"),
			((int)SoundEffectsIDs.COMPLETE_NEW_LAYER, "CompleteLayerRender05"), ((int)SoundEffectsIDs.DROP_ON_TILE_TABLE, "Block_DropOntoSurface_Tile_Low_01"),
			((int)AudioCue.ARCADE_COMBO_COMBO + 2, "RegularScore01_03"), ((int)AudioCue.ARCADE_COMBO_AWESOME, "SpeedCombo_Level3"),
			((int)AudioCue.ARCADE_SBEC_GREAT, "LevelUp"), ((int)AudioCue.ARCADE_COUNT_DOWN_TIMER, "TickTock_1secLoop"),
			((int)AudioCue.ARCADE_COUNT_DOWN_ENDED, "OutofTime"), ((int)AudioCue.ARCADE_BOOSTER_WILD_BLOCK, "BonusBlock_WildCard"),
			((int)AudioCue.ARCADE_BOOSTER_LAYER_COMBO_COMPLETE, "BonusBlock_ComboBonus"), ((int)EAudioGameFX.WELL_DONE, "Congratulations_01") };
		PlayEach(events);
		// After this call the low indices resolve to UI clips: index 1 now gives UI_Click_02
		// instead of Block_Tap_01, while index 4 still gives NewHighScore_level2.
		AudioManager.LoadUIAudio();
		PlayEach(new[] { (1, "UI_Click_02"), (3, "UI_Scroll_02"), (4, "NewHighScore_level2") });
	}

	static void PlayEach((int index, string clip)[] events)
	{
		SfxChannel[] channels = Private<SfxChannel[]>("sfxPlayerChannels");
		foreach (var e in events)
		{
			AudioManager.Play(AudioTag.SOUNDFX, e.index, 1f, 1f, false);
			// First throws when no channel carries the index, so an effect that never started
			// fails here, before its clip name is compared.
			SfxChannel ch = channels.First(c => c.m_effectID == e.index);
			Assert.Equal(e.clip, ch.m_soundSource.clip.name);
			Assert.True(ch.m_soundSource.isPlaying, e.clip);
			AudioManager.StopSoundEffect(e.index);
		}
	}

	[Fact]
	public void ASecondSoundPlaysOnAnIdleChannelWhileTheFirstGoesOn()
	{
		ProfileTests.Begin();
		SfxChannel[] channels = Private<SfxChannel[]>("sfxPlayerChannels");
		AudioManager.Play(AudioTag.SOUNDFX, 1, 1f, 1f, false);
		AudioManager.Play(AudioTag.SOUNDFX, 13, 1f, 1f, false);
		// Assert.Single needs exactly one channel per index, so the second effect must take a
		// different channel, and the first must keep playing there.
		SfxChannel tap = Assert.Single(channels, c => c.m_effectID == 1);
		Assert.True(tap.m_soundSource.isPlaying);
		Assert.Single(channels, c => c.m_effectID == 13);
	}

	[Fact]
	public void MusicStartsOnTheMainMenuAtTheSavedVolumeAndFollowsTheSlider()
	{
		ProfileTests.Begin();
		ProfileManager.SetPrefAudioVolume(60);
		ProfileTests.Restart();								// the game starts again and reaches the main menu
		AudioSource music = Private<AudioSource>("ambientPlayer");
		Assert.True(music.isPlaying);
		// With the saved 60 this is 0.15, and with the later 20 it is 0.05; both are compared to
		// three decimal places.
		Assert.Equal(60 * 0.25f * 0.01f, music.volume, 3);	// in the menus: a quarter of the music volume
		ProfileManager.SetPrefAudioVolume(20);				// what the slider does
		// A single frame is enough for the new preference to reach the playing source.
		EngineHost.Frame();
		Assert.Equal(20 * 0.25f * 0.01f, music.volume, 3);
	}
}

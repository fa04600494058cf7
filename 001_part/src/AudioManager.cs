/*
 * Loads audio clips from Resources into tables addressed by ID and plays them through one looping
 * music source and a pool of eight effect channels. Awake creates all of these on a single
 * persistent host object. State is static, so callers use the static Load, Play and Stop methods
 * once Awake has run. A table must be loaded by LoadGameAudio, LoadUIAudio or LoadMusic before its
 * indexes resolve to clips. Each frame, Update starts music once LoadMusic allows it, eases the
 * music volume toward the GetMusicVolumeMultiplier target, and frees effect channels whose source
 * has stopped so Play can reuse them.
 */
using UnityEngine;

[System.Serializable]
public class AudioData {
	public AudioClip audioClip;
	public AudioTag audioTag;

	public UISoundEffectsIDs m_uiFXID;
	public SoundEffectsIDs m_sfxID;
	public AmbientEffectsIDs m_ambientID;

	public float priority;

	public bool compressed = true;

	public AudioData(){}
	
	public AudioData( AudioClip clip, AudioTag tag, AmbientEffectsIDs id ){
		compressed = true;
		audioClip = clip;
		audioTag = tag;
		m_ambientID = id;
		m_sfxID = SoundEffectsIDs.NONE;
		m_uiFXID = UISoundEffectsIDs.NONE;

	}

	public AudioData( AudioClip clip, AudioTag tag, SoundEffectsIDs id ){
		compressed = true;
		audioClip = clip;
		audioTag = tag;
		m_sfxID = id;
		m_ambientID = AmbientEffectsIDs.NONE;
		m_uiFXID = UISoundEffectsIDs.NONE;
	}

	public AudioData( AudioClip clip, AudioTag tag, UISoundEffectsIDs id ){
		compressed = true;
		audioClip = clip;
		audioTag = tag;
		m_uiFXID = id;
		m_sfxID = SoundEffectsIDs.NONE;
		m_ambientID = AmbientEffectsIDs.NONE;

	}


}


/////////////////////////////////////////////////////////

[System.Serializable]
public class SfxChannel
{
	/// <summary>
	/// An effect ID of 0 marks the channel as free, and AudioManager's Play, PlayAlways and Update
	/// all test for it, so an effect whose index is 0 looks the same as an idle channel.
	/// </summary>
	public float m_startPlayTime;
	public int m_effectID;
	public AudioSource m_soundSource;
	/// <summary>
	/// While true, Play will not take this channel over if some busy channel without the flag
	/// exists.
	/// </summary>
	public bool m_mustComplete;
	
	public SfxChannel()
	{
		m_startPlayTime = 0;
		m_effectID = 0;
		m_mustComplete = false;
	}

	/// <summary>
	/// Storing the ID before starting the source makes the channel count as busy from this call
	/// until Update or Stop clears m_effectID.
	/// </summary>
	public virtual void PlayEffect( AudioClip clip, int effectID, float volume, float pitch, bool mustComplete )
	{
		m_startPlayTime = Time.time;
		m_effectID = effectID;
		m_mustComplete = mustComplete;

		m_soundSource.clip = clip;
		m_soundSource.volume = volume;
		m_soundSource.pitch = pitch;

		m_soundSource.Play();
	}

	/// <summary>
	/// Setting the ID back to 0 is what returns the channel to the free pool.
	/// </summary>
	public virtual void Stop()
	{
		m_startPlayTime = 0;
		m_effectID = 0;
		m_mustComplete = false;
		m_soundSource.Stop();
	}
}

//////////////////////////////////////////////////////////

[System.Serializable]
public class AudioManager : MonoBehaviour {
	/// <summary>
	/// GetMusicVolumeMultiplier reads this without a null check, so music ducking needs a scene
	/// object named ApplicationController that carries a TaskManagerScript.
	/// </summary>
	public static TaskManagerScript taskMgrScript;

	/// <summary>
	/// Both tables are indexed by casting an ID enum to int, and the Load methods set their size.
	/// </summary>
	public static AudioData[] ambientAudioData;
	public static AudioData[] soundfxAudioData;

	private GameObject musicHost;
	private static AudioSource ambientPlayer;
	
	/// <summary>
	/// Awake sizes the channel pool from this value, and every channel loop reads it, so it must
	/// not change after Awake.
	/// </summary>
	private static int MAX_CHANNELS = 8;
	private static SfxChannel[] sfxPlayerChannels;
	private static int workingChannel = 0;
	/// <summary>
	/// These only set the starting volumes in Awake; later playback recomputes volume from the
	/// profile preferences.
	/// </summary>
	public float ambientVolume = 0.5f;
	public float soundfxVolume = 0.5f;
	/// <summary>
	/// Current ducking factor; Update moves it a little toward its target each frame.
	/// </summary>
	public static float ambientVolumeMultiplier = 0.5f;
	
	private static bool playingAmbientMusic = false; 
	/// <summary>
	/// LoadMusic sets this, and Update then starts the music whenever it is not already marked as
	/// playing.
	/// </summary>
	private static bool canPlayAmbientMusic = false; 
	/// <summary>
	/// Resume position in whole seconds, saved when the application pauses.
	/// </summary>
	private static int ambientPlayPos = 0;
		
	public void Awake(){
		GameObject tmsGameObject = null;

		tmsGameObject = GameObject.Find("ApplicationController");
		if(tmsGameObject) {
			taskMgrScript = (TaskManagerScript)tmsGameObject.GetComponent(typeof(TaskManagerScript));	
		}

		// One host carries every source, and DontDestroyOnLoad keeps music and effect channels
		// alive across scene loads. Each Awake makes a new host and replaces the static sources.
		musicHost = new GameObject("Music Player");
		musicHost.transform.position = new Vector3(Screen.width/2, Screen.height/2, 0);
		DontDestroyOnLoad( musicHost );
		
		ambientPlayer = (AudioSource)musicHost.AddComponent(typeof(AudioSource));
		ambientPlayer.volume = ambientVolume;
		
		// Each channel gets its own AudioSource on the host, so up to eight effects can overlap.
		sfxPlayerChannels = new SfxChannel[MAX_CHANNELS];
		
		for( int i = 0; i < MAX_CHANNELS; i++ )
		{
			sfxPlayerChannels[i] = new SfxChannel();
			
			sfxPlayerChannels[i].m_soundSource = (AudioSource)musicHost.AddComponent(typeof(AudioSource));
			sfxPlayerChannels[i].m_soundSource.volume = soundfxVolume;
		}
		
		workingChannel = 0; 
	}
		
	public void OnApplicationPause( bool pause )
	{
        // Only the music is paused here; effect channels are left as they are.
        if( pause )
		{
			if(playingAmbientMusic)
			{
				// The int cast drops the fraction, so a pause at 12.7 seconds resumes at 12.
				ambientPlayPos = (int)ambientPlayer.time;
				ambientPlayer.Pause();
			}
        }
        else
		{

			if(playingAmbientMusic)
			{   
				// Play runs first, and the seek to the saved second follows it.
				ambientPlayer.Play();
				ambientPlayer.time = ambientPlayPos; 
			}
		}
	}

	/// <summary>
	/// Returns 0.25 whenever the UI stage is not Idle. Every other branch returns 0.15, so the game
	/// mode does not change the result.
	/// </summary>
	public static float GetMusicVolumeMultiplier(){
		float multiplier = 1.0f;
		
		if(taskMgrScript.GetUIStage() != UIStage.Idle)
			multiplier = 0.25f;
		else if(taskMgrScript.GetGameModeClassic())
			multiplier = 0.15f;
		else if(taskMgrScript.GetGameModeArcade())
			multiplier = 0.15f;
		else if(taskMgrScript.GetGameModePassNPlay())
			multiplier = 0.15f;
		else if(taskMgrScript.GetGameModeOnlineMultiplayer())
			multiplier = 0.15f;
		else
			multiplier = 0.15f;

		return multiplier;
	}


	public void Update(){
		// Start music if it is meant to be playing. 
		if(!playingAmbientMusic && canPlayAmbientMusic)
			StartAmbientMusic();

		// Apply ducking
		if(playingAmbientMusic){
			float desiredVolumeMultiplier = GetMusicVolumeMultiplier();

			// A factor of 0.01 covers one percent of the remaining gap per frame. Moving from 0.15
			// toward 0.25, the first frame gives 0.151, so the change spreads over many frames and
			// its pace depends on frame rate.
			ambientVolumeMultiplier = Mathf.Lerp(ambientVolumeMultiplier, desiredVolumeMultiplier, 0.01f);

			// Example: a preference of 80 and a multiplier of 0.25 give 80 times 0.25 times 0.01,
			// which is 0.2 on the source.
			ambientPlayer.volume = ProfileManager.GetPrefAudioVolume() * ambientVolumeMultiplier * 0.01f;

		}

		// Play relies on this pass to find free slots. A channel is freed only once its source
		// reports that it is not playing.
		for( int i = 0; i < MAX_CHANNELS; i++ ) 
		{
			if( sfxPlayerChannels[i].m_effectID != 0 && !sfxPlayerChannels[i].m_soundSource.isPlaying ) 
			{
				sfxPlayerChannels[i].Stop();
			}
		}
	}
	
	/// <summary>
	/// Changes only the first channel currently holding this index, and only for SOUNDFX clips that
	/// resolve; in every other case the call does nothing.
	/// </summary>
	public static void Volume( AudioTag tag, int index, float vol )
	{
		AudioClip ac = GetClipForTag( tag, index );

		
		if( ac != null && tag == AudioTag.SOUNDFX ){
			
			for( int i = 0; i < MAX_CHANNELS; i++ ) {
				if( sfxPlayerChannels[i].m_effectID == index ){
					sfxPlayerChannels[i].m_soundSource.volume = ProfileManager.GetPrefSFXVolume() * vol * 0.01f;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// For AMBIENT, this replaces whatever music is playing with a looping clip that ignores
	/// listener volume. For SOUNDFX, it picks a channel as described below.
	/// </summary>
	public static void Play( AudioTag tag, int index, float pitch, float volumeMultiplier, bool mustComplete  ) 
	{
		AudioClip ac = GetClipForTag( tag, index );
		
		if( ac != null ){

			float volume = 1.0f;
			
			if( tag == AudioTag.AMBIENT )
			{
				volume = ProfileManager.GetPrefAudioVolume() *volumeMultiplier * 0.01f;
				ambientPlayer.clip = ac;
				ambientPlayer.loop = true;
				ambientPlayer.ignoreListenerVolume = true;
				ambientPlayer.volume = volume;
				ambientPlayer.Play();
			
			}
			else if( tag == AudioTag.SOUNDFX )
			{
				// If any channel already holds this effect, the call returns without playing, so
				// repeated calls do not stack the same sound.
				for( int i = 0; i < MAX_CHANNELS; i++ ) {
					if( sfxPlayerChannels[i].m_effectID == index ){
						return;
					}
				}

				// A channel is chosen in this order: the first free one, then the first whose
				// sound need not complete, then channel 0. Example: with all eight busy and
				// channels 0 to 2 flagged mustComplete, channel 3 is cut off and reused.
				workingChannel = 0;
 
				for( ; workingChannel < MAX_CHANNELS; workingChannel++ ) {
					if( sfxPlayerChannels[workingChannel].m_effectID == 0 )
					{
						break;
					}
				}

				if( workingChannel >= MAX_CHANNELS )
				{
					for( workingChannel = 0; workingChannel < MAX_CHANNELS; workingChannel++ ) {
						if( !sfxPlayerChannels[workingChannel].m_mustComplete )
						{
							break;
						}
					}
				}
				
				// Reached only when all eight channels are flagged mustComplete, in which case
				// channel 0 is overwritten anyway.
				if( workingChannel >= MAX_CHANNELS )
				{
					workingChannel = 0;
				}

				volume = ProfileManager.GetPrefSFXVolume() * volumeMultiplier * 0.01f;
				sfxPlayerChannels[workingChannel].PlayEffect( ac, index, volume, pitch, mustComplete );

			}
		}
	}

	/// <summary>
	/// Plays only into a free channel, so it never interrupts a sound, and it skips Play's
	/// duplicate check, so one effect can sound on several channels. With every channel busy, the
	/// call does nothing. The tag only picks the table; playback always uses an effect channel with
	/// mustComplete false.
	/// </summary>
	public static void PlayAlways( AudioTag tag, int index, float pitch, float volumeMultiplier  ) 
	{
		AudioClip ac = GetClipForTag( tag, index );
		
		if( ac != null ){
			
			float volume = 1.0f;
			
			for( int i = 0; i < MAX_CHANNELS; i++ ) {
				if( sfxPlayerChannels[i].m_effectID == 0 ){
					volume = ProfileManager.GetPrefSFXVolume() * volumeMultiplier * 0.01f;
					sfxPlayerChannels[i].PlayEffect( ac, index, volume, pitch, false );
					break;
				}
			}
		}
	}

	/*
		Starts  the ambient music. This is a candidate for 'ducking', so channel volumes will change.
		Only when all UI states are Idle  should ambient be at max volume.
	*/
	public static void StartAmbientMusic()
	{
		// Setting the multiplier to the current target first makes the music start at the ducked
		// level instead of easing from an older value.
		ambientVolumeMultiplier = GetMusicVolumeMultiplier();
		
		Play(AudioTag.AMBIENT, (int)AmbientEffectsIDs.AMBIENT_MUSIC, 1, ambientVolumeMultiplier, false);
		playingAmbientMusic = true; 
	}
	
	public static void StopAmbientMusic()
	{
		// Needs the ambientPlayer created by Awake; LoadMusic calls this even before any music has
		// played.
		ambientPlayer.Stop();
		playingAmbientMusic = false; 
	}
			
	/// <summary>
	/// Stops every channel holding this index, not only the first.
	/// </summary>
	public static void StopSoundEffect( int index ) 
	{
		for( int i = 0; i < MAX_CHANNELS; i++ ) {
			if( sfxPlayerChannels[i].m_effectID == index ){
				sfxPlayerChannels[i].Stop();
				sfxPlayerChannels[i].m_effectID = 0;
			}
		}
	}

	/// <summary>
	/// The slot is the enum value cast to int, so that value must fall inside the current table or
	/// the assignment throws.
	/// </summary>
	public static void AddAmbientAudioData( AudioClip ac, AmbientEffectsIDs id )
	{
		ambientAudioData[(int)id] = new AudioData(ac, AudioTag.AMBIENT, id );
	}

	public static void AddSoundFxAudioData( AudioClip ac, SoundEffectsIDs id )
	{
		soundfxAudioData[(int)id] = new AudioData(ac, AudioTag.SOUNDFX, id );
	}

	public static void AddUIFxAudioData( AudioClip ac, UISoundEffectsIDs id )
	{
		// UI effects share soundfxAudioData with game effects, keyed by the UI enum's int value.
		soundfxAudioData[(int)id] = new AudioData(ac, AudioTag.SOUNDFX, id );

	}
	
	/// <summary>
	/// Replaces the whole effect table with five slots, so effects loaded by LoadGameAudio stop
	/// resolving until it runs again, and the reverse also holds. A resource that fails to load is
	/// stored as a null clip, and its ID then plays nothing.
	/// </summary>
	public static void LoadUIAudio()
	{
		AudioClip newClip = null;
		
		soundfxAudioData = null;
		
		soundfxAudioData = new AudioData[ 5 ];
		
		newClip = (AudioClip) Resources.Load( "Sounds/UI_Click_02", typeof(AudioClip) );
		AddUIFxAudioData( newClip, UISoundEffectsIDs.UI_CLICK );
		
		newClip = (AudioClip) Resources.Load( "Sounds/UI_PoppingElement_03", typeof(AudioClip) );
		AddUIFxAudioData( newClip, UISoundEffectsIDs.UI_POP );

		newClip = (AudioClip) Resources.Load( "Sounds/UI_Scroll_02", typeof(AudioClip) );
		AddUIFxAudioData( newClip, UISoundEffectsIDs.UI_SCROLL );

		newClip = (AudioClip) Resources.Load( "Sounds/NewHighScore_level2", typeof(AudioClip) );
		AddUIFxAudioData( newClip, UISoundEffectsIDs.LEVELLED_UP_RANK );

	}

	/// <summary>
	/// Stops any current music first. canPlayAmbientMusic then lets the next Update start the newly
	/// loaded clip.
	/// </summary>
	public static void LoadMusic(){
		StopAmbientMusic();

		ambientAudioData = new AudioData[ 2 ];
		
		AudioClip newClip = (AudioClip) Resources.Load( "Sounds/Jengav2", typeof(AudioClip) );
		AddAmbientAudioData(newClip, AmbientEffectsIDs.AMBIENT_MUSIC );

		canPlayAmbientMusic = true;
	}

	public static void LoadGameAudio()
	{
		AudioClip newClip = null;
		
		soundfxAudioData = null;
		
		// Every SoundEffectsIDs value stored below must be less than 34.
		soundfxAudioData = new AudioData[ 34 ];
		
		newClip = (AudioClip) Resources.Load( "Sounds/Block_Tap_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.CLICK );
		

		newClip = (AudioClip) Resources.Load( "Sounds/RegularScore01_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.REMOVAL_1 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/RegularScore01_02", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.REMOVAL_2 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/RegularScore01_03", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.REMOVAL_2PLUS );
		
		// four variations of colours matching success.
		newClip = (AudioClip) Resources.Load( "Sounds/Congratulations_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.LAYER_COLOURS_MATCHED1 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Congratulations_02", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.LAYER_COLOURS_MATCHED2 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Congratulations_03", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.LAYER_COLOURS_MATCHED3 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Congratulations_04", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.LAYER_COLOURS_MATCHED4 );
		
		
		
		// When dragging a block
		newClip = (AudioClip) Resources.Load( "Sounds/Block_PushPull_Loop", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.DRAG );
		
		newClip = (AudioClip) Resources.Load( "Sounds/CoinsDropping", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.EARNED_COINS );

		
		
		
		newClip = (AudioClip) Resources.Load( "Sounds/Block_DropOnTop_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.DROP_ON_TOP_OF_TOWER );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Block_DropOntoSurface_HardWood_Low_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.DROP_ON_HARDWOOD_TABLE );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Block_DropOntoSurface_Tile_Low_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.DROP_ON_TILE_TABLE );


		// The drop and the place events for the top of the tower share the same clip.
		newClip = (AudioClip) Resources.Load( "Sounds/Block_DropOnTop_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.PLACE_ON_TOP_OF_TOWER );
	
		
		
		newClip = (AudioClip) Resources.Load( "Sounds/CompleteLayerRender05", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.COMPLETE_NEW_LAYER );

		
		newClip = (AudioClip) Resources.Load( "Sounds/BonusBlock_WildCard", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.POWER_UP_FREE_LAYER_COMBO );

		newClip = (AudioClip) Resources.Load( "Sounds/BonusBlock_ExtraTime", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.POWER_UP_EXTRA_TIME );

		newClip = (AudioClip) Resources.Load( "Sounds/BonusBlock_Rewind", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.POWER_UP_EXTRA_REWIND );

		newClip = (AudioClip) Resources.Load( "Sounds/BonusBlock_ComboBonus", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.POWER_UP_COMBO_BONUS );

		


		newClip = (AudioClip) Resources.Load( "Sounds/Tower_Collapse_Small_HardWood_02", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.TOWER_COLLAPSE_ON_HARDWOOD );
		
		newClip = (AudioClip) Resources.Load( "Sounds/Tower_Collapse_Half_Tile_02", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.TOWER_COLLAPSE_ON_TILE );
		
		
		newClip = (AudioClip) Resources.Load( "Sounds/Tower_Construct_01", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.TOWER_CONSTRUCTION );
		
		
		// when the player has run out of time
		newClip = (AudioClip) Resources.Load( "Sounds/OutofTime", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.OUT_OF_TIME );

		newClip = (AudioClip) Resources.Load( "Sounds/TickTock_1secLoop", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.TICK_TOCK );
		
		// Crossover of earnings and score. 
		newClip = (AudioClip) Resources.Load( "Sounds/LevelUp", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.SCORE_COMBO );

		newClip = (AudioClip) Resources.Load( "Sounds/SpeedCombo_Level1", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.SPEED_COMBO_1 );

		newClip = (AudioClip) Resources.Load( "Sounds/SpeedCombo_Level2", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.SPEED_COMBO_2 );

		newClip = (AudioClip) Resources.Load( "Sounds/SpeedCombo_Level3", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.SPEED_COMBO_3 );
		
		
		
		//----------------------------------------------------------------
		//  Game Result Scene
		
		newClip = (AudioClip) Resources.Load( "Sounds/Achievement", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.GAINED_ACHIEVEMENT );
		
		newClip = (AudioClip) Resources.Load( "Sounds/NewHighScore_level1", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.HIGH_SCORE_1 );
		
		newClip = (AudioClip) Resources.Load( "Sounds/NewHighScore_level2", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.HIGH_SCORE_2 );

		newClip = (AudioClip) Resources.Load( "Sounds/Camera_Shutter", typeof(AudioClip) );
		AddSoundFxAudioData( newClip, SoundEffectsIDs.CAMERA_SHUTTER );
		
	}



	/// <summary>
	/// Negative or too-large indexes return null, which Play, PlayAlways and Volume treat as
	/// nothing to play. The table for the tag must already be loaded, because its Length is read.
	/// </summary>
	public static AudioClip GetClipForTag( AudioTag tag, int index )
	{
		AudioClip clip = null;

		if( tag == AudioTag.AMBIENT && index >= 0 && index < ambientAudioData.Length) {		
			AudioData adFromTag = ambientAudioData[index];
			clip = adFromTag.audioClip; 			
		}
		else if( tag == AudioTag.SOUNDFX && index >= 0 && index < soundfxAudioData.Length ) {
			AudioData adFromTag = soundfxAudioData[index];
			clip = adFromTag.audioClip;			
		}
		
		return clip;
	}
}

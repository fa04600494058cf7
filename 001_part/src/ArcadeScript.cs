/*
 * Runs the arcade mode's scoring, combo chain, coin awards, countdown clock and power-up bricks
 * for a 54-brick tower. GenerateBrickProperties must run first: it builds the brick colour and
 * power-up table and the three-entry layer array. StartArcade and RestartGame both read that array
 * and reset the clock to two minutes. Each move goes through SetSelectedBlockParameters (starts
 * the clock), SetBlockSuccessfullyRemoved (removal points, combo, coins) and
 * SetBlockSuccessfullyPlacedOnTop (records the brick's colour, applies its power-up). After the
 * third placement, SetNewLayerCompleted scores the layer and clears the array. Update polls the
 * clock for game over, shows score messages, animates the floating point display and drains the
 * combo timer. Coins reach the profile only through AssignCoinsForFinalScore.
 */
using UnityEngine;

[System.Serializable]
public class ArcadeScript : MonoBehaviour 
{
	public GameFlow gameFlowScript;
	public TowerSetUp towerSetUpScript;
	public int playerScore;	
	public BrickData currentSelectedBrick;
	private TaskManagerScript taskMgrScript;
	private AudioManager audioMgrScript;
	public OSDArcade arcadeOSDScript;
	public bool displayRemovePointOSD;
	public bool displayLayerCompletePointOSD;
	public bool displayComboPointOSD;
	public bool displayCoinsAnimation;
	public Vector3 currentPointOSDPosition;
	public float displayDurationTime;
	public ArcadePointDisplayState displayPointState;
	/// <summary>
	/// Combo countdown, set to 540 on each removal and drained in Update. It drains faster as the
	/// combo grows. When it drops below zero, the combo count goes back to zero.
	/// </summary>
	public float comboTimer;
	public int comboSequenceCounter;
	public bool updateComboTimer;
	public bool updateArcadeTimer;
	public GameTimer arcadeTimer;
	public float timeSecFloat;
	public float timeMinFloat;
	public Color[] ColourTable;
	/// <summary>
	/// Colour IDs of up to three bricks placed on the current layer, indexed by
	/// currentCountExtracted. -1 marks an empty entry and 4 marks a free-brick wildcard until
	/// CalculatePointsForNewLayerCompleted resolves it.
	/// </summary>
	public int[] createdLayerBlockColorsIndex;
	/// <summary>
	/// Colour of the last scored layer. Awake sets it to -2, and any value of -1 or less means
	/// there is no previous layer to compare against.
	/// </summary>
	public int lastLayerColourMachedIndex;
	public int currentCountExtracted;
	public int totalCoinsEarned;
	public int coinsForRemoval;
	public bool rewindBonuseActivated;
	public bool freeBrickBonusActivated;
	public int freeBrickBonusBrickID;
	public int rewindBonusBrickID;
	/// <summary>
	/// One entry per brick ID 0..53, holding the brick's colourID (0..3 from the shuffled
	/// allocation) and its power-up type.
	/// </summary>
	public BrickProperties[] arcadeBrickProperties;
	public int layerColourMatchedBonusCount;
	/// <summary>
	/// Sliding window of the last four matched layer colours, handed to ArcadeFlash together with a
	/// count capped at its length.
	/// </summary>
	public int[] matchedColourTable;	
	public ArcadeFlash arcadeFlash;
	public EHTEXT lastScoreMessage;			
	/// <summary>
	/// Removal points indexed by colourID: 0 gives 100, 1 gives 25, 2 gives 75, 3 gives 50.
	/// </summary>
	public float[] brickScoreValue;
	public int pointsForRemoval;
	public int pointsForCombo;
	public int pointsForLayerComplete;
	public bool arcadeInitialised;
	/// <summary>
	/// Points earned by the current move. SetBlockSuccessfullyRemoved overwrites it, and placing
	/// and layer completion add to it. Update compares it against the 3500 / 15000 / 20000 message
	/// thresholds.
	/// </summary>
	public int totalScoreThisFrame;
	/// <summary>
	/// 54 entries, matching the 54 brick IDs: 9 RED, 12 PURPLE, 15 BLUE, 18 GREEN. Shuffling only
	/// swaps entries, so these counts never change.
	/// </summary>
	private eBrickColours[] brickColourAllocation = new eBrickColours[] {
		eBrickColours.RED, eBrickColours.RED, eBrickColours.RED, eBrickColours.RED, eBrickColours.RED,
		eBrickColours.RED, eBrickColours.RED, eBrickColours.RED, eBrickColours.RED, eBrickColours.PURPLE,
		eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE,
		eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE, eBrickColours.PURPLE,
		eBrickColours.PURPLE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE,
		eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE,
		eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE, eBrickColours.BLUE,
		eBrickColours.BLUE, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN,
		eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN,
		eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN,
		eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN, eBrickColours.GREEN
	};
	/// <summary>
	/// Sets up a fresh arcade session. arcadeInitialised stays false during setup so
	/// AssignCoinsForFinalScore cannot write a half-built coin total to the profile.
	/// </summary>
	public virtual void StartArcade()
	{
		arcadeInitialised = false;
		
		GameObject taskMgrObj = null;
		taskMgrObj = GameObject.Find("ApplicationController");
		if(taskMgrObj)
		{
			taskMgrScript = (TaskManagerScript)taskMgrObj.GetComponent(typeof(TaskManagerScript));
			audioMgrScript = (AudioManager)taskMgrObj.GetComponent(typeof(AudioManager));		
		}
		
		arcadeOSDScript = (OSDArcade)GameObject.Find("OSDCamera").GetComponent(typeof(OSDArcade));
		
		gameFlowScript = (GameFlow)gameObject.GetComponent(typeof(GameFlow));
		
		towerSetUpScript = (TowerSetUp)gameObject.GetComponent(typeof(TowerSetUp));
	
		// Four entries, matching the window size that CalculatePointsForNewLayerCompleted shifts
		// at index 3.
		matchedColourTable = new int[4];
		
		arcadeFlash = (ArcadeFlash)gameObject.AddComponent(typeof(ArcadeFlash));
		arcadeFlash.enabled = false;
		
		currentCountExtracted = 0;
		arcadeOSDScript.SetBricks(currentCountExtracted);
		
		brickScoreValue = new float[4];
		brickScoreValue[0] = 100f;
		brickScoreValue[1] = 25f;
		brickScoreValue[3] = 50f;
		brickScoreValue[2] = 75f;
		
		layerColourMatchedBonusCount = 0;
		
		comboTimer = 0;
		comboSequenceCounter = 0;
		updateComboTimer = false;
		arcadeOSDScript.SetShowComboSequenceCount(false);
		
		updateArcadeTimer = false;
		
		arcadeTimer = (GameTimer)GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
		arcadeTimer.Pause();
		
		// A fresh session always starts at 2:00 counting down. The clock stays paused until
		// SetSelectedBlockParameters receives a brick.
		SetArcadeClock( 2f, 0 );	
		
		freeBrickBonusActivated = false;
		rewindBonuseActivated = false;
		rewindBonusBrickID = -1;
		freeBrickBonusBrickID = 1;
		
		playerScore = 0;
		
		totalCoinsEarned = ProfileManager.GetCurrency();
		// A player who has never played arcade and has zero currency starts with 60 coins. This
		// only changes the session total until it is saved.
		if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) == 0 && totalCoinsEarned == 0)
			totalCoinsEarned = 60;
		arcadeOSDScript.SetCoins(totalCoinsEarned);
		coinsForRemoval = 0;
		lastScoreMessage = EHTEXT.eEleCount;
		
		// Reads createdLayerBlockColorsIndex, so GenerateBrickProperties must already have
		// allocated it.
		ResetTrackingExtractedBricksInfo();
		
		arcadeInitialised = true;	
	}
	
	//this functions applies whatever properties are associated with a particular brick colour
	public virtual void ApplyBrickPowerUpProperty()
	{
		int powerupLev;
		
		// Only the currently selected brick's power-up is applied. Boosts that act at once (layer
		// multiplier, extra time) revert the brick to normal and spend one level from the profile
		// here. Free-brick and rewind only set a flag; they are spent later in
		// CalculatePointsForNewLayerCompleted and TriggeredRewindPowerup.
		if(arcadeBrickProperties[currentSelectedBrick.id].type == PowerUpType.LayerMultiplierBonus)
		{
			// Adds two steps to the combo, so later removals, placements and layers multiply by a
			// larger count. For example, a count of 3 becomes 5.
			comboSequenceCounter+=2;		
			StatLog.LogStat(EStatItem.GOT_COMBO, comboSequenceCounter);
			AssignBrickNormalProperties(currentSelectedBrick.id, -1);
			
			powerupLev = ProfileManager.GetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER-1);
			--powerupLev;
			ProfileManager.SetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER-1, powerupLev);
			
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_LAYER_COMBO_COMPLETE, 1.0f, 1.0f, false);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_LAYER_COMBO_COMPLETE, 1.0f, 1.0f, false);
			
			StatLog.LogStat(EStatItem.BOOST_USED, 1);
		}
		else if(arcadeBrickProperties[currentSelectedBrick.id].type == PowerUpType.FreeBrickBonus)
		{
			// The brick ID is kept so the brick can be recoloured and reverted once the layer it
			// sits in is scored.
			freeBrickBonusActivated = true;
			freeBrickBonusBrickID = currentSelectedBrick.id;
			
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_WILD_BLOCK, 1.0f, 1.0f, false);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_WILD_BLOCK, 1.0f, 1.0f, false);
			
			StatLog.LogStat(EStatItem.BOOST_USED, 0);
		}
		else if(arcadeBrickProperties[currentSelectedBrick.id].type == PowerUpType.Rewind)
		{
			rewindBonuseActivated = true;
			rewindBonusBrickID = currentSelectedBrick.id;
			
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_REWIND, 1.0f, 1.0f, false);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_REWIND, 1.0f, 1.0f, false);
			
			StatLog.LogStat(EStatItem.BOOST_USED, 3);
		}
		else if(arcadeBrickProperties[currentSelectedBrick.id].type == PowerUpType.ExtraTime)
		{
			timeMinFloat = arcadeTimer.GetFloatMinutes();
			timeSecFloat = arcadeTimer.GetFloatSeconds();
			// Seconds are passed without normalising. For example, 1 min 45 s becomes Set(1, 75),
			// and fractional parts are truncated by SetArcadeClock.
			SetArcadeClock( timeMinFloat, timeSecFloat+30);
			
			AssignBrickNormalProperties(currentSelectedBrick.id, -1);
			
			powerupLev = ProfileManager.GetPowerupLevel((int)EPowerUp.TIMEBOOST-1);
			--powerupLev;
			ProfileManager.SetPowerupLevel((int)EPowerUp.TIMEBOOST-1, powerupLev);
			
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_TIMER_30SEC, 1.0f, 1.0f, false);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_BOOSTER_TIMER_30SEC, 1.0f, 1.0f, false);
			
			StatLog.LogStat(EStatItem.BOOST_USED, 2);
		}
	}
		
	/// <summary>
	/// Returns -1 for any ID outside 0..53 instead of indexing the table.
	/// </summary>
	public virtual int GetBrickColor(int brickID)
	{
		int response = -1;
		
		if(brickID >= 0 && brickID < 54)
			response = arcadeBrickProperties[brickID].colourID;
		
		return response;
	}
	
	public virtual PowerUpType GetBrickType(int brickID)
	{
		PowerUpType response = PowerUpType.None;
		
		if(brickID >= 0 && brickID < 54)
			response = arcadeBrickProperties[brickID].type;
		
		return response;
	}
	
	/// <summary>
	/// Scores a finished layer. It adds 8 seconds to the clock, multiplies the layer points by the
	/// combo count, starts the colour flash for any matched chain, then clears the layer array for
	/// the next three placements.
	/// </summary>
	public virtual void SetNewLayerCompleted()
	{
		timeMinFloat = arcadeTimer.GetFloatMinutes();
		timeSecFloat = arcadeTimer.GetFloatSeconds();
		SetArcadeClock( timeMinFloat, timeSecFloat+8f );
	
		pointsForLayerComplete = CalculatePointsForNewLayerCompleted();
		// With a combo count of 0 the layer earns nothing. For example, 250 layer points with a
		// count of 3 gives 750.
		totalScoreThisFrame += pointsForLayerComplete * comboSequenceCounter;
		playerScore += pointsForLayerComplete * comboSequenceCounter;

		StatLog.LogStat(EStatItem.GOT_SCORE, 0);
		
		// Capped at 4, the length of matchedColourTable, so ArcadeFlash never reads past the
		// window.
		int collectedScoreCnt = layerColourMatchedBonusCount;
		
		if(collectedScoreCnt > matchedColourTable.Length)
		{
			collectedScoreCnt = matchedColourTable.Length;
		}
		
		if(collectedScoreCnt != 0)
		{
			arcadeFlash.SetParams(matchedColourTable, collectedScoreCnt);
			arcadeFlash.StartFlash();
		}
		
		if(pointsForLayerComplete > 0)
		{
			displayLayerCompletePointOSD = true;
			displayPointState = ArcadePointDisplayState.Start;
			displayDurationTime = 10f;
		}
		else
		{
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_NEW_LAYER_COMPLETED, 1.0f, 1.0f, false);
		}
		
		ResetTrackingExtractedBricksInfo();
	}
	
	/// <summary>
	/// Handles a successful extraction. It refreshes the combo timer to 540, increments the combo,
	/// awards coins and removal points, and plays combo feedback. Points are multiplied by the new
	/// combo count.
	/// </summary>
	public virtual void SetBlockSuccessfullyRemoved()
	{
		totalScoreThisFrame = 0;
		displayRemovePointOSD = true;
		displayPointState = ArcadePointDisplayState.Start;
		displayDurationTime = 10f;
		// 540 is also the divisor in GetComboTimerValueScale, so a fresh combo shows as 1.0.
		comboTimer = 9f * 60;
		updateComboTimer = true;
		comboSequenceCounter += 1;
		arcadeOSDScript.SetShowComboSequenceCount(true);
		
		AssignCoinsForRemoval();
		
		// Only colour IDs 0..3 have a score entry. For any other ID, pointsForRemoval keeps its
		// previous value.
		if(arcadeBrickProperties[currentSelectedBrick.id].colourID <= 3)
			pointsForRemoval = (int)(brickScoreValue[arcadeBrickProperties[currentSelectedBrick.id].colourID]);

		StatLog.LogStat(EStatItem.REMOVED_ARCADE_BLOCK, arcadeBrickProperties[currentSelectedBrick.id].colourID);
		StatLog.LogStat(EStatItem.GOT_COMBO, comboSequenceCounter);

		//play combo message 	
		int msgid = comboSequenceCounter-1;
		
		// Counts 1, 2 and 3 or more map to offsets 0, 1 and 2, selecting three consecutive cue
		// values that start at ARCADE_COMBO_COMBO.
		if(msgid > 2)
		{
			msgid = 2;
		}
				
		if(comboSequenceCounter == 5)
		{
			arcadeOSDScript.OSD_Message((int)EHTEXT.eGreat);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COMBO_GREAT, 1.0f, 1.0f, false);
		}
		else if(comboSequenceCounter == 10)
		{
			arcadeOSDScript.OSD_Message((int)EHTEXT.eOutstanding);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COMBO_OUTSTANDING, 1.0f, 1.0f, false);
		}
		else if(comboSequenceCounter == 15)
		{
			arcadeOSDScript.OSD_Message((int)EHTEXT.eAwesome);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COMBO_AWESOME, 1.0f, 1.0f, false);
		}		
		else
		{
			AudioManager.StopSoundEffect((int)AudioCue.ARCADE_COUNT_DOWN_TIMER);
			AudioManager.StopSoundEffect((int)AudioCue.ARCADE_COMBO_COMBO);
			AudioManager.StopSoundEffect((int)AudioCue.ARCADE_COMBO_NICE);
			AudioManager.StopSoundEffect((int)AudioCue.ARCADE_COMBO_GOOD);
			
			// Counts 5, 10 and 15 play their own message and cue instead. Every other count stops
			// the countdown and earlier combo cues first, so they do not overlap.
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COMBO_COMBO + msgid, 1.0f, 0.8f, false);
		}
		
		// Assigned, not added, so this move's total starts from the removal points. For example, a
		// colour 1 brick with a combo of 3 gives 25 × 3 = 75.
		totalScoreThisFrame = pointsForRemoval * comboSequenceCounter;	
		
		playerScore += pointsForRemoval * comboSequenceCounter;
		
		StatLog.LogStat(EStatItem.GOT_SCORE, 0);
	}
	
	/// <summary>
	/// Records a brick placed on top. It pays a 50-per-combo-step bonus while a combo is live, then
	/// records the brick's colour in the next layer entry. A free-brick power-up is recorded as the
	/// wildcard 4.
	/// </summary>
	public virtual void SetBlockSuccessfullyPlacedOnTop() 
	{
		if(comboSequenceCounter > 0)
		{
			displayComboPointOSD = true;
			displayPointState = ArcadePointDisplayState.Start;
			displayDurationTime = 10f;
			pointsForCombo = 50;
			totalScoreThisFrame += pointsForCombo * comboSequenceCounter;	
			playerScore += pointsForCombo * comboSequenceCounter;
			
			StatLog.LogStat(EStatItem.GOT_SCORE, 0);
		}
		
		// The array holds three entries, so at most three placements can happen before
		// SetNewLayerCompleted resets currentCountExtracted.
		if(arcadeBrickProperties[currentSelectedBrick.id].type == PowerUpType.FreeBrickBonus)
			createdLayerBlockColorsIndex[currentCountExtracted] = 4;
		else
			createdLayerBlockColorsIndex[currentCountExtracted] = arcadeBrickProperties[currentSelectedBrick.id].colourID;
				
		currentCountExtracted+=1;
		arcadeOSDScript.SetBricks(currentCountExtracted);
		
		// Runs after the colour is recorded. A free brick is therefore already stored as 4 before
		// its flag is set.
		ApplyBrickPowerUpProperty();
	}
	
	/// <summary>
	/// Runs every frame while the component is enabled. It checks the clock, the score message, the
	/// floating points display and the combo timer, in that order.
	/// </summary>
	public virtual void Update()
	{
		// The rest of Update still runs this frame. Disabling the component only stops later
		// frames.
		if(arcadeTimer.GetFloatMinutes() <= 0)
		{
			AssignCoinsForFinalScore();
			gameFlowScript.SetGamePhase(GamePhases.iGAMEOVER);
			this.enabled = false;
		}
		
		//display score message
		if(lastScoreMessage != EHTEXT.eGreat && totalScoreThisFrame >= 3500 && totalScoreThisFrame < 15000)
		{
			// lastScoreMessage blocks the same message from repeating on consecutive frames while
			// totalScoreThisFrame stays in one band.
			lastScoreMessage = EHTEXT.eGreat;
			arcadeOSDScript.OSD_Message((int)lastScoreMessage);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_SBEC_GREAT, 1.0f, 1.0f, false);
		}
		else if(lastScoreMessage != EHTEXT.eOutstanding && totalScoreThisFrame >= 15000 && totalScoreThisFrame < 20000)
		{
			lastScoreMessage = EHTEXT.eOutstanding;
			arcadeOSDScript.OSD_Message((int)lastScoreMessage);
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_SBEC_GREAT, 1.0f, 1.0f, false);
		}
		else if(lastScoreMessage != EHTEXT.eAwesome && totalScoreThisFrame >= 20000)
		{
			lastScoreMessage = EHTEXT.eAwesome;
			arcadeOSDScript.OSD_Message((int)lastScoreMessage);		
			AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_SBEC_GREAT, 1.0f, 1.0f, false);		
		}
		
		//display points when block removed
		if(displayRemovePointOSD || displayComboPointOSD || displayLayerCompletePointOSD)
		{
			//on start
			if(displayPointState == ArcadePointDisplayState.Start)
			{
				// On the first frame of a display, the selected brick's world position is
				// projected through the OSD camera. The result is scaled to the UI resolution, so
				// the points appear over that brick.
				currentPointOSDPosition = ((Camera)GameObject.Find("OSDCamera").GetComponent("Camera")).WorldToScreenPoint(currentSelectedBrick.obj.transform.position);
		
				currentPointOSDPosition.x = currentPointOSDPosition.x * TaskManagerScript.resolutionScale.x;
				currentPointOSDPosition.y = currentPointOSDPosition.y * TaskManagerScript.resolutionScale.y;
				
				if(displayCoinsAnimation)
				{
					// The coin animation starts once per removal, because the flag is cleared
					// right after it starts.
					arcadeOSDScript.CoinsBegin(coinsForRemoval, currentPointOSDPosition );
					StatLog.LogStat(EStatItem.COIN_COLLECTED, 0);
					displayCoinsAnimation = false;
				}
				
				displayPointState = ArcadePointDisplayState.Process;
				
				arcadeOSDScript.SetDisplayComboPointOSD(displayComboPointOSD);
				arcadeOSDScript.SetDisplayLayerCompletePointOSD(displayLayerCompletePointOSD);
				arcadeOSDScript.SetDisplayRemovalPointOSD(displayRemovePointOSD);
			}
			else if(displayPointState == ArcadePointDisplayState.Process)	//on process
			{
				// With a duration of 10 and a drain of 15 per second, the display lasts about 0.67
				// s and rises 150 units per second, about 100 units in total.
				float adjustValue = Time.deltaTime * 15f;
				
				if(displayDurationTime <= 0)
				{
					displayPointState = ArcadePointDisplayState.End;
				}
				else
				{
					displayDurationTime -= adjustValue;
					currentPointOSDPosition.y = currentPointOSDPosition.y + adjustValue * 10f;
				}
			}
			else if(displayPointState == ArcadePointDisplayState.End)	//on end
			{
				// Every display flag is cleared together, so a removal, combo or layer display all
				// end at the same moment.
				displayDurationTime = 0;
				displayRemovePointOSD = false;
				displayLayerCompletePointOSD = false;
				displayComboPointOSD = false;
				arcadeOSDScript.SetDisplayRemovalPointOSD(false);
				arcadeOSDScript.SetDisplayComboPointOSD(false);
				arcadeOSDScript.SetDisplayLayerCompletePointOSD(false);
			}
		}
		
		if(updateComboTimer)
		{
			// The drain rate grows with the combo. At a count of 1 the reducer is 0.525, draining
			// 540 in about 14.7 s. From a count of 20 the reducer is capped at 1.0, giving about
			// 7.7 s.
			float reducer = (float)comboSequenceCounter / 40f + 0.5f;
			
			if(reducer > 1f)
				reducer = 1f;
			
			// 70 units per second at the full rate.
			comboTimer -= 70 * Time.deltaTime * reducer;
			
			if(comboTimer < 0)
			{
				comboTimer = 0;
				comboSequenceCounter = 0;
				updateComboTimer = false;
				arcadeOSDScript.SetShowComboSequenceCount(false);
				AudioManager.StopSoundEffect((int)AudioCue.ARCADE_COUNT_DOWN_TIMER);
				AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COUNT_DOWN_ENDED, 1.0f, 1.0f, false);
			}
			else if(comboTimer < 3.5f * 60)
			{
				// Below 210 (3.5 × 60) the countdown cue is triggered every unpaused frame until
				// the combo ends or is refreshed.
				if(Time.deltaTime > 0)
					AudioManager.Play(AudioTag.SOUNDFX, (int)AudioCue.ARCADE_COUNT_DOWN_TIMER, 1.0f, 1.0f, false);
			}
		}
	}
	
	/// <summary>
	/// Stores the float values and hands truncated integers to the timer. It always switches the
	/// timer to count down, so it doubles as a reset and as a time bonus.
	/// </summary>
	public virtual void SetArcadeClock( float minutes , float seconds )
	{
		timeSecFloat = seconds;
		timeMinFloat = minutes;
		
		int secInt = (int)timeSecFloat;
		int minInt = (int)timeMinFloat;
		
		arcadeTimer.Set( minInt, secInt );	
		arcadeTimer.SetMode( ETIMERMODE.eDown );
	}
	
	public virtual string GetTimeString()
	{
		string response = string.Empty;
		
		if(arcadeTimer)
		{
			response = arcadeTimer.GetString();
		}
		
		return response;
	}	
	
	public virtual bool GetUpdateComboTimer()
	{
		return updateComboTimer;
	}
	
	public virtual int GetComboSequence()
	{
		return comboSequenceCounter;
	}
	
	public virtual int GetComboTimerValue()
	{
		return (int)comboTimer;
	}
	
	public virtual float GetComboTimerValueScale()
	{
		// 540 matches the refresh value in SetBlockSuccessfullyRemoved, so this falls from 1.0
		// towards 0.
		return comboTimer/540;
	}
	
	public virtual int GetPlayerScore()
	{
		return playerScore;
	}
	
	public virtual int GetPlayerCoinsEarned()
	{
		return totalCoinsEarned;
	}
	
	public virtual bool GetDisplayPointRemovedOSD()
	{
		return displayRemovePointOSD;
	}
	
	public virtual bool GetDisplayLayerCompletePointOSD()
	{
		return displayLayerCompletePointOSD;
	}
	
	public virtual bool GetDisplayComboPointOSD()
	{
		return displayComboPointOSD;
	}
	
	public virtual int GetPointsForRemoval()
	{
		return pointsForRemoval;
	}
	
	public virtual int GetPointsForCombo()
	{
		return pointsForCombo;
	}
	
	public virtual int GetPointsForLayerComplete()
	{
		return pointsForLayerComplete;
	}
	
	public virtual Vector3 GetOSDPositonForPoints()
	{
		return currentPointOSDPosition;
	}
	
	/// <summary>
	/// Puts the display and combo state into an idle state. Update stays off until something
	/// enables the component.
	/// </summary>
	public virtual void Awake()
	{
		GameObject taskMgrObj = null;
		taskMgrObj = GameObject.Find("ApplicationController");
		if(taskMgrObj)
			taskMgrScript = (TaskManagerScript)taskMgrObj.GetComponent(typeof(TaskManagerScript));

		this.enabled = false;
		
		displayRemovePointOSD = false;
		displayLayerCompletePointOSD = false;
		displayComboPointOSD = false;
		displayCoinsAnimation = false;
		displayPointState = ArcadePointDisplayState.End;
		currentPointOSDPosition = new Vector3(0, 0 ,0);
		RemoveTemporaryOSDEffects();
		comboTimer = 0;
		comboSequenceCounter = 0;
		updateComboTimer = false;
		// Below -1, so the first matched layer never compares against an earlier colour.
		lastLayerColourMachedIndex = -2;
	}	
	
	public virtual void RemoveTemporaryOSDEffects()
	{
		displayDurationTime = 0;
	}
	
	/// <summary>
	/// A non-null brick starts the paused arcade clock, so the countdown begins with the first
	/// selection.
	/// </summary>
	public virtual void SetSelectedBlockParameters(BrickData selectedBrick)
	{
		currentSelectedBrick = selectedBrick;
		
		if(currentSelectedBrick != null)
			arcadeTimer.Start();
	}
	
	/// <summary>
	/// Writes all three entries of createdLayerBlockColorsIndex. It fails if
	/// GenerateBrickProperties has not created the array yet.
	/// </summary>
	public virtual void ResetTrackingExtractedBricksInfo()
	{
		currentCountExtracted = 0;
		createdLayerBlockColorsIndex[0] = -1;
		createdLayerBlockColorsIndex[1] = -1;
		createdLayerBlockColorsIndex[2] = -1;
		arcadeOSDScript.SetBricks(currentCountExtracted);
	}
	
	/// <summary>
	/// True only when all three entries are equal. An unfilled layer of three -1 entries also
	/// counts as a match.
	/// </summary>
	public virtual bool CheckMatchedLayerColours()
	{
		return (createdLayerBlockColorsIndex[0] == createdLayerBlockColorsIndex[1]) && 
			(createdLayerBlockColorsIndex[0] == createdLayerBlockColorsIndex[2]);
	}
	
	/// <summary>
	/// Works out a layer's base points. It first resolves any free-brick wildcard, then extends or
	/// breaks the chain of same-coloured layers.
	/// </summary>
	public virtual int CalculatePointsForNewLayerCompleted()
	{
		int pointsDesired = 0;
		int powerupLev;
		bool isMatch;
		
		// The wildcard copies a neighbour. For example, [4,2,2] becomes [2,2,2], a match, while
		// [2,4,3] becomes [2,2,3], no match.
		if(freeBrickBonusActivated)
		{
			if(createdLayerBlockColorsIndex[0] == 4)
				createdLayerBlockColorsIndex[0] = createdLayerBlockColorsIndex[1];
			
			if(createdLayerBlockColorsIndex[1] == 4)
				createdLayerBlockColorsIndex[1] = createdLayerBlockColorsIndex[0];
			
			if(createdLayerBlockColorsIndex[2] == 4)
				createdLayerBlockColorsIndex[2] = createdLayerBlockColorsIndex[1];
			
			freeBrickBonusActivated = false;	
			// The free brick permanently takes the third entry's colour and loses its power-up,
			// and one profile level is spent.
			AssignBrickNormalProperties(freeBrickBonusBrickID, createdLayerBlockColorsIndex[2]);
			
			powerupLev = ProfileManager.GetPowerupLevel((int)EPowerUp.BRICKREPLACER-1);
			--powerupLev;
			ProfileManager.SetPowerupLevel((int)EPowerUp.BRICKREPLACER-1, powerupLev);
		}
		
		isMatch = true;
		if(!CheckMatchedLayerColours())
		{
			isMatch=false;
		}
		else if(lastLayerColourMachedIndex > -1)
		{
			// A match in a different colour from the previous matched layer restarts the chain, so
			// it scores as a first match.
			if(lastLayerColourMachedIndex != createdLayerBlockColorsIndex[0])
				layerColourMatchedBonusCount = 0;
		}
		
		// Updated even on a miss. A miss also resets the chain count, so the stored colour then
		// only matters for the next match.
		lastLayerColourMachedIndex = createdLayerBlockColorsIndex[2];
		
		//works for matching colours
		if(isMatch)
		{
			int matchedColourTableIndex = layerColourMatchedBonusCount;
			
			// After four matches the window shifts left one place and the newest colour goes into
			// index 3. For example, with colours a,b,c,d, a fifth match e gives b,c,d,e.
			if(matchedColourTableIndex > 3)
			{
				matchedColourTableIndex = 3;
				
				matchedColourTable[0] = matchedColourTable[1];
				matchedColourTable[1] = matchedColourTable[2];
				matchedColourTable[2] = matchedColourTable[3];
			}
			
			matchedColourTable[matchedColourTableIndex] = createdLayerBlockColorsIndex[2];
			
			layerColourMatchedBonusCount+=1;
			StatLog.LogStat(EStatItem.LAYER_MATCHED, 0);
			// Points by chain length: 1st match 100, 2nd 250, 3rd 500, 4th and later 1000.
			if(layerColourMatchedBonusCount == 1)
				pointsDesired= 100;
			else if(layerColourMatchedBonusCount == 2)
				pointsDesired= 250;
			else if(layerColourMatchedBonusCount == 3)
				pointsDesired= 500;
			else
				pointsDesired= 1000;
		}
		else
		{
			//reset the bonus counter
			layerColourMatchedBonusCount = 0;
			// A layer that does not match earns 50 base points and breaks the chain.
			pointsDesired= 50;
		}
		
		return pointsDesired;
	}
	
	/// <summary>
	/// Does 600 random swaps in place. Random.Range with ints excludes its upper bound, so indexes
	/// stay within 0..53. The effect builds up across calls.
	/// </summary>
	public virtual void ShuffleBrickColors()
	{
		int i;
		int randSource;
		int randDest;
		int tempIndex;
		
		for(i = 0; i < 600; i++)
		{
			randSource = Random.Range(0, brickColourAllocation.Length);
			randDest = Random.Range(0, brickColourAllocation.Length);
			
			tempIndex = (int)brickColourAllocation[randSource];
			brickColourAllocation[randSource] = brickColourAllocation[randDest];
			brickColourAllocation[randDest] = (eBrickColours)tempIndex;
		}
	}
	
	/// <summary>
	/// Rebuilds the 54-brick table: shuffled colours first, then power-ups placed by the profile's
	/// level for each boost type.
	/// </summary>
	public virtual void GenerateBrickProperties()
	{
		int randIndex;
		int randCount;
		int loopCount;
		int calculatedslot;
		bool[] slotPosition=null;
		
		freeBrickBonusActivated = false;
		
		arcadeBrickProperties = new BrickProperties[54];
		
		ColourTable = new Color[10];
		ColourTable[0] = new Color(0.0f, 1.0f, 0.0f, 1.0f);
		ColourTable[1] = new Color(0.3f, 0.1f, 0.5f, 1.0f);
		ColourTable[2] = new Color(0.0f, 0.0f, 1.0f, 1.0f);
		ColourTable[3] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		ColourTable[4] = new Color(1.0f, 0.0f, 1.0f, 1.0f);
		ColourTable[5] = new Color(0.6f, 0.44f, 0.44f, 0.5f);
		ColourTable[6] = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		ColourTable[7] = new Color(1.0f, 1.0f,1.0f, 1.0f);
		ColourTable[8] = new Color(0.0f, 1.0f, 1.0f, 1.0f);
		ColourTable[9] = new Color(0.0f, 1.0f, 1.0f, 1.0f);
		
		createdLayerBlockColorsIndex = new int[3];
		
		ShuffleBrickColors();
		
		for(loopCount = 0; loopCount < arcadeBrickProperties.Length; loopCount++)
		{
			arcadeBrickProperties[loopCount] = new BrickProperties();
			arcadeBrickProperties[loopCount].type = PowerUpType.None;
			arcadeBrickProperties[loopCount].colourID = (int)brickColourAllocation[loopCount];
		}
		
		randCount = ProfileManager.GetPowerupLevel((int)EPowerUp.TIMEBOOST-1);
		
		// 18 groups of three consecutive brick IDs (54 / 3). Each group can hold at most one
		// power-up of any kind, so at most 18 are placed.
		slotPosition = new bool[18];
		for(loopCount = 0; loopCount < slotPosition.Length; loopCount++)
			slotPosition[loopCount] = false;
		
		
		// The level sets how many extra-time bricks are placed. Decrementing loopCount retries a
		// draw when the group or brick is already taken, so exactly that many are placed.
		for(loopCount = 0; loopCount < randCount; loopCount++)
		{
			randIndex = Random.Range(0, arcadeBrickProperties.Length);
			// Integer division maps a brick to its group. For example, brick 47 falls in group 15.
			calculatedslot = randIndex/3;
			
			if(!slotPosition[calculatedslot])
			{
				if(arcadeBrickProperties[randIndex].type == PowerUpType.None)
				{
					slotPosition[calculatedslot] = true;
					
					arcadeBrickProperties[randIndex].type = PowerUpType.ExtraTime;
				}
				else
					--loopCount;
			}
			else
				--loopCount;
		}
		
		randCount = ProfileManager.GetPowerupLevel((int)EPowerUp.REWINDER-1);
		
		for(loopCount = 0; loopCount < randCount; loopCount++)
		{
			randIndex = Random.Range(0, arcadeBrickProperties.Length);
			calculatedslot = randIndex/3;
			
			if(!slotPosition[calculatedslot])
			{
				if(arcadeBrickProperties[randIndex].type == PowerUpType.None)
				{
					slotPosition[calculatedslot] = true;
					arcadeBrickProperties[randIndex].type = PowerUpType.Rewind;
				}
				else
					--loopCount;
			}
			else
				--loopCount;
		}
		
		randCount = ProfileManager.GetPowerupLevel((int)EPowerUp.BRICKREPLACER-1);
		
		for(loopCount = 0; loopCount < randCount; loopCount++)
		{
			randIndex = Random.Range(0, arcadeBrickProperties.Length);
			calculatedslot = randIndex/3;
			
			if(!slotPosition[calculatedslot])
			{
				if(arcadeBrickProperties[randIndex].type == PowerUpType.None)
				{
					slotPosition[calculatedslot] = true;
					arcadeBrickProperties[randIndex].type = PowerUpType.FreeBrickBonus;
				}
				else
					--loopCount;
			}
			else
				--loopCount;
		}
		
		randCount = ProfileManager.GetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER-1);
		
		for(loopCount = 0; loopCount < randCount; loopCount++)
		{
			randIndex = Random.Range(0, arcadeBrickProperties.Length);
			calculatedslot = randIndex/3;
			
			if(!slotPosition[calculatedslot])
			{
				if(arcadeBrickProperties[randIndex].type == PowerUpType.None)
				{
					slotPosition[calculatedslot] = true;
					arcadeBrickProperties[randIndex].type = PowerUpType.LayerMultiplierBonus;
				}
				else
					--loopCount;
			}
			else
				--loopCount;
		}
	}	
	
	/// <summary>
	/// Saves the coin total when the tower falls, then clears the on-screen display.
	/// </summary>
	public virtual void GameEndedFromTowerTopple()
	{
		AssignCoinsForFinalScore();
		arcadeOSDScript.OSDReset();
	}
	
	/// <summary>
	/// The total started from the profile's currency and was increased in play, so this stores the
	/// new balance rather than adding to it.
	/// </summary>
	public virtual void AssignCoinsForFinalScore()
	{
		if(arcadeInitialised)
			ProfileManager.SetCurrency(totalCoinsEarned);
	}
	
	/// <summary>
	/// A colour of -1, or anything outside 0..3, keeps the brick's current colour. The power-up is
	/// always cleared and the tower visual refreshed to match.
	/// </summary>
	public virtual void AssignBrickNormalProperties(int brickID, int desiredColourIndex)
	{
		if(desiredColourIndex > -1 && desiredColourIndex < 4)
			arcadeBrickProperties[brickID].colourID = desiredColourIndex;
		
		arcadeBrickProperties[brickID].type = PowerUpType.None;
		
		towerSetUpScript.BrickSetVisual(towerSetUpScript.newBricks[brickID], arcadeBrickProperties[brickID].colourID);
	}
	
	public virtual int GetNumberBricksExtracted()
	{
		return currentCountExtracted;
	}
	
	public virtual bool GetRewindPowerUp()
	{
		return rewindBonuseActivated;
	}
	
	/// <summary>
	/// Spends the rewind boost only if it is armed. The brick reverts to normal and one profile
	/// level is removed.
	/// </summary>
	public virtual void TriggeredRewindPowerup()
	{
		if(rewindBonuseActivated)
		{
			rewindBonuseActivated = false;
			AssignBrickNormalProperties(rewindBonusBrickID, -1);
			int powerupLev = ProfileManager.GetPowerupLevel((int)EPowerUp.REWINDER-1);
			--powerupLev;
			ProfileManager.SetPowerupLevel((int)EPowerUp.REWINDER-1, powerupLev);
			arcadeOSDScript.OSD_Message(6);
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes its upper bound. Load 0 or 1 gives 1 coin, load 2 gives 2 or
	/// 3, and load 3 gives 4. Any other load reuses the previous award.
	/// </summary>
	public virtual void AssignCoinsForRemoval()
	{
		if(currentSelectedBrick.load == 0 || currentSelectedBrick.load == 1)
			coinsForRemoval = Random.Range(1, 2);
		else if(currentSelectedBrick.load == 2)
			coinsForRemoval = Random.Range(2, 4);
		else if(currentSelectedBrick.load == 3)
			coinsForRemoval = Random.Range(4, 5);
		
		// Update's Start state reads this flag to run the coin animation for this removal.
		if(coinsForRemoval > 0)
			displayCoinsAnimation = true;
		
		totalCoinsEarned+=coinsForRemoval;
	}
	
	/// <summary>
	/// Resets the session like StartArcade and also resets the tower and OSD. It reuses the
	/// component references StartArcade found, so StartArcade must have run once before.
	/// </summary>
	public virtual void RestartGame()
	{
		arcadeInitialised = false;
		
		towerSetUpScript.ResetTower();
		arcadeFlash.enabled = false;
		
		currentCountExtracted = 0;
		arcadeOSDScript.SetBricks(currentCountExtracted);
		
		arcadeOSDScript.OSDReset();
		
		layerColourMatchedBonusCount = 0;
		
		comboTimer = 0;
		comboSequenceCounter = 0;
		updateComboTimer = false;
		arcadeOSDScript.SetShowComboSequenceCount(false);
		
		updateArcadeTimer = false;
		
		arcadeTimer.Pause();
		
		SetArcadeClock( 2, 0 );	
		
		playerScore = 0;
		
		// Reloads from the profile, so coins from an unsaved earlier round are dropped unless
		// AssignCoinsForFinalScore already ran.
		totalCoinsEarned = ProfileManager.GetCurrency();
		if(ProfileManager.GetTrackerValue(EProfileTrackers.PLAYED_ARCADE) == 0 && totalCoinsEarned == 0)
			totalCoinsEarned = 60;
		arcadeOSDScript.SetCoins(totalCoinsEarned);
		coinsForRemoval = 0;
		
		freeBrickBonusActivated = false;
		rewindBonuseActivated = false;
		freeBrickBonusBrickID = -1;
		rewindBonusBrickID = -1;
		lastScoreMessage = EHTEXT.eEleCount;
		totalScoreThisFrame = 0;
		
		ResetTrackingExtractedBricksInfo();
		
		arcadeInitialised = true;
	}
	
	/// <summary>
	/// Quitting keeps coins earned so far by writing them to the profile.
	/// </summary>
	public virtual void QuitGame()
	{
		AssignCoinsForFinalScore();
	}
}

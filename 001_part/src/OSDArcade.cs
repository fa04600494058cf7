/*
 * Drives an arcade-mode heads-up display: score, timer and coin counters, floating point popups, a
 * combo meter, brick indicators and tap targets for pausing and toggling the gyro camera. Awake
 * finds the collaborating components, creates the text elements, and builds a seven-quad panel
 * mesh, a one-quad combo bar and a five-quad coin mesh. Each Update polls ArcadeScript and
 * GameTimer, rewrites text only when a cached value changes, draws the meshes on OSDLayer through
 * OSDCam, hit-tests touches against the panel quads and advances any coin burst that CoinsBegin
 * started. Panel quad visibility lives in the static eleStatus array, which is flipped in step
 * with QuadFlipX. TurnOff destroys the text objects and this component, leaving the text fields
 * null.
 */
using System;
using UnityEngine;

[Serializable]
public class OSDArcade : MonoBehaviour
{
	/// <summary>
	/// Layer given to every CreateText and Graphics.DrawMesh call, so the OSD camera can render the
	/// HUD apart from the scene.
	/// </summary>
	public static int OSDLayer = 9;
	
	public TaskManagerScript taskMgrScript;
	
	public ArcadeScript arcadeScript;
	public GameFlow gameFlow;
	public GameTimer gameTimer;
	public BrickSelect brickSelect;
	public Extract extract;
	public GyroCam gyroCam;
	public TowerSetUp towerSetUpScript;
	public InputMgr inpMgr;
	public OSDArcadeText arcadeOSDText;
	
	public static Camera OSDCam;
	public Font OSDFont;
	
	public Material material2;
	public OSD_Mesh mesh;
	public OSD_Mesh meshComboBar;
	public OSD_Mesh meshCoins;
	
	public OSD_TextElement scoreOSDText;
	public OSD_TextElement coinsOSDText;
	public OSD_TextElement timeOSDText;
	
	public OSD_TextElement removePointOSDText;
	public OSD_TextElement comboPointOSDText;
	public OSD_TextElement layerCompletePointOSDText;
	public OSD_TextElement comboSequenceCountOSDText;
	
	/// <summary>
	/// One flag per quad of mesh, indexed like the quads, with true meaning shown. Awake sets all
	/// seven to true. Being static, it is shared by every instance.
	/// </summary>
	public static bool[] eleStatus;
	public static OSDElements OSDEle;
	public bool displayRemovePointOSD;
	public bool displayComboPointOSD;
	public bool displayLayerCompletePointOSD;
	
	/// <summary>
	/// Subtracted from left-anchored x positions and added to right-anchored ones. Awake assigns it
	/// before any layout uses it.
	/// </summary>
	public float fScreenXPosShiftFactor;
	
	/// <summary>
	/// Coin count on screen. Awake seeds it from the player's earned coins, and CoinsUpdate raises
	/// it by one per landed coin until it reaches the earned total.
	/// </summary>
	public int coinsValue;
	
	public Vector3 pointsOSDPosition;

	public Vector3 meterPosTL;
	public Vector3 meterPosTR;
	public Vector3 meterPosBL;
	public Vector3 meterPosBR;
	
	public static float coinGravity = 700f;
	
	/// <summary>
	/// Gates CoinsUpdate in Update. CoinsBegin sets it when it launches at least one coin, and
	/// OSDReset clears it, which also stops the coin mesh from being drawn.
	/// </summary>
	bool coinsActive;
	int coinsCount;
	Vector3 coinsStartPos;
	TCoin[] coins;
	/// <summary>
	/// Set once in the constructor from the static coinGravity, so changing coinGravity afterwards
	/// leaves this value stale.
	/// </summary>
	float coinGravityHalf;
	
	//	caching
	public int cachedScore;
	/// <summary>
	/// Awake sets these caches to -1, which no real score, combo or second count matches, so the
	/// first Update always writes the text.
	/// </summary>
	public int cachedCombo;
	public int timeCached;
	
	//	touch
	public int iTouchEle;
	/// <summary>
	/// A tap counts only when the quad index saved on press (iTouchEle) equals the one found on
	/// release.
	/// </summary>
	public int iReleasedEle;

	public float osdDisplayTime;
	public float timerValueScale;
	
	public Vector2 leftSize;
	public Vector2 middleSize;
	public Vector2 rightSize;
	
	/// <summary>
	/// Combo sequence captured when each popup is set, and used for its "xN" suffix.
	/// </summary>
	public int removalComboSequenceCount;
	public int comboPointComboSequenceCount;
	public int laywerCompleteComboSequenceCount;
	
	public OSDArcade(){ coinGravityHalf = coinGravity * 0.5f; }

	/// <summary>
	/// Fills all five coin quads with sprite eles[18] and creates the matching TCoin slots. It uses
	/// OSDEle.material, so it must run after Awake assigns OSDEle, and before CoinsBegin or
	/// CoinsUpdate touch coins.
	/// </summary>
	public virtual   void CreateCoinMesh(){
		meshCoins = OSDMeshUtils.CreateMesh(5,OSDEle.material);
		OSDMeshUtils.SetQuad(meshCoins,0,OSDElements.eles[18]);
		OSDMeshUtils.SetQuad(meshCoins,1,OSDElements.eles[18]);
		OSDMeshUtils.SetQuad(meshCoins,2,OSDElements.eles[18]);
		OSDMeshUtils.SetQuad(meshCoins,3,OSDElements.eles[18]);
		OSDMeshUtils.SetQuad(meshCoins,4,OSDElements.eles[18]);
		OSDMeshUtils.SubmitMesh(meshCoins);
		coins = new TCoin[5];
		coins[0] = new TCoin();
		coins[1] = new TCoin();
		coins[2] = new TCoin();
		coins[3] = new TCoin();
		coins[4] = new TCoin();
	}

	/// <summary>
	/// Launches count coins from pos toward the coin counter in the lower left. Coin i gets upward
	/// speed 30 + 60*i, and a horizontal speed aimed 10*i short of x = 64 and scaled by a
	/// flight-time reciprocal that drops by 0.1 for each coin.
	/// </summary>
	public virtual   void CoinsBegin(int count, Vector3 pos){
		int 	i = 0;
		float 	launchSpeed = 0;
		float 	trig;
		float 	invFlightTime;
		
		coinsStartPos = pos;
		coinsCount = count;
		launchSpeed = 30;
		trig = launchSpeed * launchSpeed;
	
		// Time for a coin launched at 30 upward to fall from its start height to y = 64, from the
		// root of v^2 + 2g*dy plus v, over g. Example: start y 464 gives sqrt(900 + 2*700*400) +
		// 30 = about 779, /700 = about 1.11 s, so invFlightTime is about 0.9 as a reciprocal.
		trig += 2 * coinGravity * (coinsStartPos.y - 64);
		trig = Mathf.Sqrt(trig) + launchSpeed;
		trig = trig/coinGravity;
		// invFlightTime holds the reciprocal of the flight time, so multiplying a horizontal distance
		// by it gives the speed that lands the coin near x = 64.
		invFlightTime = 1/trig;
	
		// Stays false when count is 0, so Update never calls CoinsUpdate for an empty burst.
		coinsActive = false;
	
		// count must not exceed 5; coins has exactly five slots and a larger value indexes past the
		// end.
		for(i=0;i<count;i++)
		{
			coins[i].used = true;
			coins[i].pos = coinsStartPos;
			coins[i].pos.z = 5;
			coins[i].frame = UnityEngine.Random.Range(0f, 8f);
			// Example with start x 200, a shift of 0 and invFlightTime 0.9: coin 0 gets
			// (64-200)*0.9 = -122.4 and coin 1 gets (64-200-10)*0.8 = -116.8.
			coins[i].vel.x = (64 - (coinsStartPos.x + fScreenXPosShiftFactor) - (i * 10)) * invFlightTime;
			coins[i].vel.y = i * 60 + 30;
			invFlightTime -= .1f;
			coinsActive = true;
		}
		// Each unused slot is parked at the start position, flipped with the same QuadFlipX call
		// HideElement uses, and marked unused, so CoinsUpdate skips it.
		for(;i<coins.Length;i++)
		{
			OSDMeshUtils.SetQuadPosSize(meshCoins,i,coins[i].pos,new Vector3(32,32,0));
			OSDMeshUtils.QuadFlipX(meshCoins,i);
			coins[i].used = false;
		}
	}

	/// <summary>
	/// Steps each live coin once per frame. Gravity lowers vel.y, the position moves by the
	/// velocity, and an extra -g/2*dt² term is applied. The spin frame advances at 12 per second
	/// over eight sprites starting at eles[18]. The coin mesh is resubmitted and drawn even after
	/// every coin has landed.
	/// </summary>
	public virtual   void CoinsUpdate(){
		int i = 0;
		
		for(i=0;i<coinsCount;i++)
		{
			if(coins[i].used == true)
			{
				int iFrame = 0;
				
				coins[i].vel.y += -coinGravity * Time.deltaTime;
				coins[i].pos += coins[i].vel * Time.deltaTime;
				coins[i].pos.y -= coinGravityHalf * (Time.deltaTime * Time.deltaTime);
				coins[i].frame += (Time.deltaTime * 12);
				// Wraps the frame into [0, 8). For example, 7.9 plus 0.2 gives 8.1, which becomes
				// 0.1, so iFrame is 0.
				if(!(coins[i].frame < 8)){ coins[i].frame -= 8; };
				iFrame = (int) coins[i].frame;
				OSDMeshUtils.SetQuad(meshCoins,i,OSDElements.eles[18 + iFrame]);
				OSDMeshUtils.SetQuadPosSize(meshCoins,i,coins[i].pos,new Vector3(32,32,0));
				// A coin that drops below y = 64 has landed. It is hidden, plays the coin sound
				// and counts once, because used turns false.
				if(coins[i].pos.y < 64)
				{
					OSDMeshUtils.QuadFlipX(meshCoins,i);
					coins[i].used = false;
					AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.EARNED_COINS, 1.0f, 1.0f, false);
					// Counts up only to the earned total, so landing coins never push the display
					// past the real value.
					if(coinsValue < arcadeScript.GetPlayerCoinsEarned())
					{
						coinsValue++;
						// Once the count needs three digits, the text moves left to x 15 so it
						// fits.
						if(coinsValue > 99)
							coinsOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(15, 22, 4));
						coinsOSDText.guiText.text = "" + coinsValue;
					}
				}
			}
		}
		OSDMeshUtils.SubmitMesh(meshCoins);
		Graphics.DrawMesh(meshCoins.mesh,Matrix4x4.identity, mesh.material, OSDLayer, OSDCam);			
	}
	
	/// <summary>
	/// The null check lets this run harmlessly after TurnOff has nulled coinsOSDText.
	/// </summary>
	public virtual   void SetCoins( int value){
		coinsValue = value;
		if(coinsOSDText != null)
			coinsOSDText.guiText.text = "" + coinsValue;
	}
	 
	public virtual   void OSD_Message( int index){
		arcadeOSDText.OSD_MessageSet(index);
	}

	/// <summary>
	/// Order matters here. eleStatus must exist before HideElement(2), and OSDEle must be found
	/// before OSD_TextApplyFont, CreateMesh and CreateCoinMesh use it.
	/// </summary>
	public virtual   void Awake(){
		eleStatus = new bool[7];
		// The OSDArcadeText added here handles OSD_Message and is processed every Update. TurnOff
		// destroys it.
		arcadeOSDText = (OSDArcadeText)GameObject.Find("OSDCamera").AddComponent(typeof(OSDArcadeText));
		for (int i=0; i<eleStatus.Length; i++){
			eleStatus[i] = true;
		}
		
		taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));
		gameFlow = (GameFlow) GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
		gameTimer = (GameTimer) GameObject.Find("GameControlObj").GetComponent(typeof(GameTimer));
		towerSetUpScript = (TowerSetUp) GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
		inpMgr = (InputMgr) GameObject.Find("GameControlObj").GetComponent(typeof(InputMgr));
		arcadeScript = (ArcadeScript) GameObject.Find("GameControlObj").GetComponent(typeof(ArcadeScript));
		brickSelect = (BrickSelect) GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
		extract = (Extract)GameObject.Find("GameControlObj").GetComponent(typeof(Extract));
		gyroCam = (GyroCam) Camera.main.GetComponent(typeof(GyroCam));
		
		bool isMacScreenSize = (taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_MAC);
		
		scoreOSDText = OSDMeshUtils.CreateText("TEST",OSDLayer);
		timeOSDText = OSDMeshUtils.CreateText("TIME",OSDLayer);
		coinsOSDText = OSDMeshUtils.CreateText("CoinsOSD",OSDLayer);
		removePointOSDText = OSDMeshUtils.CreateText("RemovalPoints",OSDLayer);
		comboPointOSDText = OSDMeshUtils.CreateText("ComboPoints",OSDLayer);
		layerCompletePointOSDText = OSDMeshUtils.CreateText("layerCompletedPoints",OSDLayer);
		comboSequenceCountOSDText = OSDMeshUtils.CreateText("ComboSequencePoints",OSDLayer);
		

		OSDCam = (Camera) GameObject.Find("OSDCamera").GetComponent(typeof(Camera));
		OSDEle = (OSDElements) GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements));
		
		if(taskMgrScript.UIScreenSize == ScreenSize.GAME_SCREEN_IPAD)
			fScreenXPosShiftFactor = 0;
		else
			fScreenXPosShiftFactor = 0;
		OSDEle.OSD_TextApplyFont(scoreOSDText);
		OSDEle.OSD_TextApplyFont(timeOSDText);
		OSDEle.OSD_TextApplyFont(coinsOSDText);
		OSDEle.OSD_TextApplyFont(removePointOSDText);
		OSDEle.OSD_TextApplyFont(comboPointOSDText);
		OSDEle.OSD_TextApplyFont(layerCompletePointOSDText);
		OSDEle.OSD_TextApplyFont(comboSequenceCountOSDText);
		
		comboSequenceCountOSDText.guiText.material.color = Color.black;
		mesh = OSDMeshUtils.CreateMesh(7,OSDEle.material);
		meshComboBar = OSDMeshUtils.CreateMesh(1,OSDEle.material);
		// Panel quad roles, going by their sizes and use: 0 combo score bar, 1 clock (the pause
		// tap target), 2 gyro toggle, 3 to 5 bottom, middle and top brick icons, 6 pig. Update
		// hit-tests indexes 1 and 2.
		OSDMeshUtils.SetQuad(mesh,0,OSDElements.eles[2]);
		OSDMeshUtils.SetQuad(meshComboBar,0,OSDElements.eles[11]);
		OSDMeshUtils.SetQuad(mesh,1,OSDElements.eles[1]);
		// The gyro quad shows eles[8] when the profile enables the gyro camera and eles[7]
		// otherwise. ApplyGyro makes the same choice later.
		if(ProfileManager.GetUseGyroCamera())
			OSDMeshUtils.SetQuad(mesh,2,OSDElements.eles[8]);
		else
			OSDMeshUtils.SetQuad(mesh,2,OSDElements.eles[7]);
		OSDMeshUtils.SetQuad(mesh,3,OSDElements.eles[3]);
		OSDMeshUtils.SetQuad(mesh,4,OSDElements.eles[4]);
		OSDMeshUtils.SetQuad(mesh,5,OSDElements.eles[5]);
		OSDMeshUtils.SetQuad(mesh,6,OSDElements.eles[6]);
		
		// Each position is an anchor point minus the element size v. For example, with a clock of
		// size (64,32), the anchor (320,480) becomes (256,448).
		Vector3	v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eComboScoreBar);
		OSDMeshUtils.SetQuadRectLeft (mesh,0,new Vector3((v.x-fScreenXPosShiftFactor),448+32,5)-v ,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eClockClassic);
		OSDMeshUtils.SetQuadRectRight(mesh,1,new Vector3(320+fScreenXPosShiftFactor,448+32,5)-v,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eGyroOff);
		OSDMeshUtils.SetQuadRectRight(mesh,2,new Vector3(315+fScreenXPosShiftFactor,45,5)-v,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eBrickBottom);
		OSDMeshUtils.SetQuadRectLeft (mesh,3,new Vector3(143-fScreenXPosShiftFactor,448+16,5)-v,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eBrickMid);
		OSDMeshUtils.SetQuadRectLeft (mesh,4,new Vector3(141-fScreenXPosShiftFactor,448+24,5)-v,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eBrickTop);
		OSDMeshUtils.SetQuadRectLeft (mesh,5,new Vector3(139-fScreenXPosShiftFactor,448+32,5)-v,v);
		v = (Vector3)OSDElements.ODSEle_GetSize(EHE.ePig);
		// The pig is placed at the origin without subtracting its size.
		OSDMeshUtils.SetQuadRectLeft (mesh,6,new Vector3(0-fScreenXPosShiftFactor,0,5),v);

		// Corners of the combo meter. The bottom edge sits 4 units right of the top, which slants
		// the bar. Update rebuilds these every frame before scaling them.
		meterPosTL = new Vector3(20 - fScreenXPosShiftFactor, 453, 5);
		meterPosTR = new Vector3(77 - fScreenXPosShiftFactor, 453, 5);
		meterPosBL = new Vector3(24 - fScreenXPosShiftFactor, 446, 5);
		meterPosBR = new Vector3(81 - fScreenXPosShiftFactor, 446, 5);

		//	score
		scoreOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(27/OSDMeshUtils.orthoScale,414 + 40,4));
		//	time		
		timeOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(((!isMacScreenSize)?(220 + fScreenXPosShiftFactor):(320 - OSDElements.ODSEle_GetSize(EHE.eClockClassic).x/OSDMeshUtils.orthoScale)),406 + 40,4));
		comboSequenceCountOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(85/OSDMeshUtils.orthoScale,440,4));
		
		//	coins
		coinsOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(25/OSDMeshUtils.orthoScale,22,4));
		//	removePoint
		removePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(27,448 + 20,4));
		//	comboPoint
		comboPointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(220 + fScreenXPosShiftFactor + fScreenXPosShiftFactor,448 + 20,4));
		//	layerCompletePoint
		layerCompletePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(20,448 - 400,4));
		
		
		// Popup and combo-count texts start hidden until their setters or Update turn them on.
		removePointOSDText.go.active = false;
		comboPointOSDText.go.active = false;
		layerCompletePointOSDText.go.active = false;
		comboSequenceCountOSDText.go.active = false;
								
		// Hides the gyro quad when full motion is unsupported. That also leaves eleStatus[2]
		// false, which stops Update from repositioning the gyro icon.
		if(MotLibPlugin.MotLib_IsFullMotionSupported() == 0)
			HideElement(2);

		OSDMeshUtils.SubmitMesh(mesh);
		
		CreateCoinMesh();
		
		coinsValue = arcadeScript.GetPlayerCoinsEarned();
		cachedScore = -1;
		cachedCombo = -1;
		timeCached = -1;
		
		// Starts blank until SetCoins or a landing coin writes a number.
		coinsOSDText.guiText.text = "";		
	}

	/// <summary>
	/// Hides the popups and stops any coin burst mid-flight. The null checks allow calls after
	/// TurnOff.
	/// </summary>
	public virtual   void OSDReset(){
		if(removePointOSDText != null)
			removePointOSDText.go.active = false;
		if(comboPointOSDText != null)
			comboPointOSDText.go.active = false;
		if(layerCompletePointOSDText != null)
			layerCompletePointOSDText.go.active = false;
		if(comboSequenceCountOSDText != null)
			comboSequenceCountOSDText.go.active = false;
		
		coinsActive = false;
	}
	
	public virtual   void SetShowComboSequenceCount( bool flag){
		if(comboSequenceCountOSDText != null)
			comboSequenceCountOSDText.go.active = flag;
	}
	
	/// <summary>
	/// Parks the text off screen at y -100. While the flag stays set, Update moves it to
	/// ArcadeScript's points position each frame. For example, 50 points at combo 3 reads "+50 x3",
	/// and at combo 1 reads "+50". The two setters below follow the same pattern.
	/// </summary>
	public virtual   void SetDisplayRemovalPointOSD(bool flag){
		displayRemovePointOSD = flag;
		removePointOSDText.go.active = flag;
		removalComboSequenceCount = arcadeScript.GetComboSequence();
		removePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(0,-100,3));
		if(flag)
		{
			if(removalComboSequenceCount > 1)
				removePointOSDText.guiText.text = "+" + arcadeScript.GetPointsForRemoval() + " x" + removalComboSequenceCount;
			else
				removePointOSDText.guiText.text = "+" + arcadeScript.GetPointsForRemoval();
		}
		
	}
		
	public virtual   void SetDisplayComboPointOSD(bool flag){
		
		displayComboPointOSD = flag;
		comboPointOSDText.go.active = flag;
		comboPointComboSequenceCount = arcadeScript.GetComboSequence();
		comboPointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(0,-100,3));
		if(flag)
		{
			if(comboPointComboSequenceCount > 1)
				comboPointOSDText.guiText.text = "+" + arcadeScript.GetPointsForCombo() + " x" + comboPointComboSequenceCount;
			else
				comboPointOSDText.guiText.text = "+" + arcadeScript.GetPointsForCombo();
		}

	}
	
	public virtual   void SetDisplayLayerCompletePointOSD(bool flag){
		
		displayLayerCompletePointOSD = flag;
		layerCompletePointOSDText.go.active = flag;
		laywerCompleteComboSequenceCount = arcadeScript.GetComboSequence();
		layerCompletePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(0,-100,3));
		if(flag)
		{
			if(laywerCompleteComboSequenceCount > 1)
			layerCompletePointOSDText.guiText.text = "+" + arcadeScript.GetPointsForLayerComplete() + " x" + laywerCompleteComboSequenceCount;
			else
				layerCompletePointOSDText.guiText.text = "+" + arcadeScript.GetPointsForLayerComplete();
				
		}
		
	}
	
	/// <summary>
	/// Brings the gyro icon and camera in line with the profile setting. Turning the gyro on also
	/// records it as used, which stops the per-frame icon placement in Update.
	/// </summary>
	public virtual   void ApplyGyro(){
		if(ProfileManager.GetUseGyroCamera())
		{
			OSDMeshUtils.SetQuad(mesh,2,OSDElements.eles[8]);
			gameFlow.GyroStart();
			Vector3 v = (Vector3)OSDElements.ODSEle_GetSize(EHE.eGyroOff);
			OSDMeshUtils.SetQuadRectRight(mesh,2,new Vector3(315-fScreenXPosShiftFactor,45,5)-v,v);
			ProfileManager.SetGyroCameraUsed(true);
		}
		else
		{
			OSDMeshUtils.SetQuad(mesh,2,OSDElements.eles[7]);
			gameFlow.GyroStop();
		}
		OSDMeshUtils.SubmitMesh(mesh);
	}

	public virtual   void Update(){
		// Calls ApplyGyro whenever the profile setting disagrees with the gyro camera component's
		// enabled flag.
		if(ProfileManager.GetUseGyroCamera() != gyroCam.enabled)
		{
			this.ApplyGyro();
		}
		
		if(cachedScore != arcadeScript.GetPlayerScore())
		{
			scoreOSDText.guiText.text = Convert.ToString(arcadeScript.GetPlayerScore());
			cachedScore = arcadeScript.GetPlayerScore();
		}
		
		// The time text is rewritten only when the whole-second count changes, so 12.3 s and 12.9
		// s both map to 12 and the string is built once.
		int newTimeCached = (int)gameTimer.GetFloatTotalSeconds();		
		if(timeCached != newTimeCached)
		{			
			timeOSDText.guiText.text = gameTimer.GetString();
			timeCached = newTimeCached;
		}

		Graphics.DrawMesh(mesh.mesh,Matrix4x4.identity, mesh.material, OSDLayer, OSDCam);
		
		// The combo bar and its count appear only while ArcadeScript reports that the combo timer
		// is running.
		if(arcadeScript.GetUpdateComboTimer())
		{
			Graphics.DrawMesh(meshComboBar.mesh,Matrix4x4.identity, mesh.material, OSDLayer, OSDCam);
			
			if(cachedCombo != arcadeScript.GetComboSequence())
			{
				comboSequenceCountOSDText.go.active = true;
				// The multiplier shows only from 2 upward. A combo of 1 or 0 hides it and clears
				// the text.
				if(arcadeScript.GetComboSequence() > 1)
				{
					comboSequenceCountOSDText.go.active = true;
					comboSequenceCountOSDText.guiText.text = "X" + (arcadeScript.GetComboSequence());
				}
				else
				{
					comboSequenceCountOSDText.go.active = false;
					comboSequenceCountOSDText.guiText.text = "";					
				}
				cachedCombo = arcadeScript.GetComboSequence();
			}
			timerValueScale = arcadeScript.GetComboTimerValueScale();
			
			// The meter is reset to full length and then its right corners are scaled toward the
			// left ones. For example, a scale of 0.5 moves TR x to 20 + 57*0.5 = 48.5 and BR x to
			// 24 + 57*0.5 = 52.5.
			meterPosTL = new Vector3(20 - fScreenXPosShiftFactor, 453, 5);
			meterPosTR = new Vector3(77 - fScreenXPosShiftFactor, 453, 5);
			meterPosBL = new Vector3(24 - fScreenXPosShiftFactor, 446, 5);
			meterPosBR = new Vector3(81 - fScreenXPosShiftFactor, 446, 5);
			
			meterPosTR = meterPosTL + ((meterPosTR - meterPosTL) * timerValueScale);
			meterPosBR = meterPosBL + ((meterPosBR - meterPosBL) * timerValueScale);
			
			OSDMeshUtils.SetQuadVertices(meshComboBar, 0, meterPosTL, meterPosTR, meterPosBL, meterPosBR);
			OSDMeshUtils.SubmitMesh(meshComboBar);
			
		}

		if(displayRemovePointOSD)
		{
			pointsOSDPosition = arcadeScript.GetOSDPositonForPoints();
			removePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(pointsOSDPosition.x,pointsOSDPosition.y,3));
		}
	
		if(displayLayerCompletePointOSD)
		{
			pointsOSDPosition = arcadeScript.GetOSDPositonForPoints();
			layerCompletePointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(pointsOSDPosition.x + 80,pointsOSDPosition.y,3));
		}
		
		if(displayComboPointOSD)
		{
			pointsOSDPosition = arcadeScript.GetOSDPositonForPoints();
			int xOffset = 0;
			// Shifts the combo popup 40 left when the layer-complete popup, drawn 80 to the right,
			// is also showing.
			if(displayLayerCompletePointOSD)
				xOffset = -40;
			comboPointOSDText.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(pointsOSDPosition.x + xOffset,pointsOSDPosition.y,3));
		}
		
		Vector3 touchPos;
		touchPos = inpMgr.InpMgr_GetTouchPos(0);
		
		// Scales the touch point by resolutionScale into the same coordinates as the quads, so
		// PointInQuad and the caution check compare like with like.
		touchPos.x = touchPos.x * TaskManagerScript.resolutionScale.x;
		touchPos.y = touchPos.y * TaskManagerScript.resolutionScale.y;

		// The Escape or Menu key pauses under the same conditions as tapping the clock. Because of
		// the else-if chain, touches are ignored in a frame where such a key is released.
		if( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.Menu ))
		{
			if( !gameFlow.IsPaused() && !gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial() )
				gameFlow.StartPause();
		}
		else if(inpMgr.InpMgr_GetTouchPressed(0))
			iTouchEle = OSDMeshUtils.PointInQuad(mesh,touchPos);
		else if(inpMgr.InpMgr_GetTouchReleased(0))
		{
			iReleasedEle = OSDMeshUtils.PointInQuad(mesh,touchPos);
			// Requires press and release on the same quad, so dragging off a button cancels the
			// tap.
			if(iTouchEle == iReleasedEle)
			{
				if(iReleasedEle == 1)
				{
					if(!gameFlow.IsPaused() && !gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial() )
						gameFlow.StartPause();
				}
				else if(iReleasedEle == 2)
				{
					if(!gameFlow.IsPaused() && !gameFlow.IsInCameraMode() && !gameFlow.IsInTutorial() )
					{
						ProfileManager.SetUseGyroCamera(!ProfileManager.GetUseGyroCamera());
						StatLog.LogStat(EStatItem.TOGGLED_GYRO, 0);
						ApplyGyro();
					}
				}
			}
		}
		
		// Until the gyro has been used, the icon is re-placed every frame, centered on (315 +
		// shift, 45) by subtracting half its size.
		if(eleStatus[2] && !ProfileManager.GetGyroCameraUsed() )
		{
			Vector3 gyroSize = (Vector3)OSDElements.ODSEle_GetSize(EHE.eGyroOff);
			OSDMeshUtils.SetQuadPosSize(mesh,2,new Vector3(315 + fScreenXPosShiftFactor,45,5) - (gyroSize/2),gyroSize);
			OSDMeshUtils.SubmitMesh(mesh);
		}
		
		if(coinsActive) CoinsUpdate();
		
		arcadeOSDText.OSD_MessageProcess();
		OSDEle.OSD_CautionUpdate(touchPos);
	}
	
	/// <summary>
	/// The eleStatus check makes repeated calls harmless, since a second QuadFlipX would show the
	/// quad again. Neither this nor ShowElement submits the mesh, so callers must call SubmitMesh.
	/// </summary>
	public virtual   void HideElement( int ele){
		if(eleStatus[ele])
		{
			OSDMeshUtils.QuadFlipX(mesh,ele);
			eleStatus[ele] = false;
		}
	}
	
	public virtual   void ShowElement( int ele){
		if(!eleStatus[ele])
		{
			OSDMeshUtils.QuadFlipX(mesh,ele);
			eleStatus[ele] = true;
		}
	}
	
	/// <summary>
	/// Has no guard: every call flips the quad and its flag together.
	/// </summary>
	public virtual   void ToggleElement( int ele){
		OSDMeshUtils.QuadFlipX(mesh,ele);
		eleStatus[ele] = !eleStatus[ele];
	}
	
	/// <summary>
	/// Hides only the bottom brick quad (3) and the score text.
	/// </summary>
	public virtual   void HideElements(){
		HideElement(3);
		OSDMeshUtils.SubmitMesh(mesh);
		scoreOSDText.go.active = false;
	}
	
	/// <summary>
	/// A count of 1 shows the bottom brick, 2 shows bottom and middle, and 0 or 3 shows all three.
	/// Other values leave visibility as it is, but the mesh is still submitted.
	/// </summary>
	public virtual   void SetBricks( int count){
		if(count == 0 || count == 3)
		{
			ShowElement(3);
			ShowElement(4);
			ShowElement(5);
		}
		else if(count == 1)
		{
			ShowElement(3);
			HideElement(4);
			HideElement(5);
		}
		else if(count == 2)
		{
			ShowElement(3);
			ShowElement(4);
			HideElement(5);
		}
		OSDMeshUtils.SubmitMesh(mesh);
	}
		
	/// <summary>
	/// Disabling the component first stops Update. Nulling the text fields turns the null-checked
	/// methods (SetCoins, OSDReset, SetShowComboSequenceCount) into no-ops, while the unchecked
	/// ones would dereference null if called afterwards.
	/// </summary>
	public virtual   void TurnOff(){
		
		enabled = false;
		scoreOSDText.go.active = false;
		coinsOSDText.go.active = false;
		timeOSDText.go.active = false;
		removePointOSDText.go.active = false;
		comboPointOSDText.go.active = false;
		layerCompletePointOSDText.go.active = false;
		comboSequenceCountOSDText.go.active = false;
		
		GameObject.Destroy(arcadeOSDText);
		GameObject.Destroy(scoreOSDText.go);scoreOSDText = null;
		GameObject.Destroy(timeOSDText.go);timeOSDText = null;
		GameObject.Destroy(coinsOSDText.go);coinsOSDText = null;
        GameObject.Destroy(removePointOSDText.go);removePointOSDText = null;
		GameObject.Destroy(comboPointOSDText.go);comboPointOSDText = null;
		GameObject.Destroy(layerCompletePointOSDText.go);layerCompletePointOSDText = null;
		GameObject.Destroy(comboSequenceCountOSDText.go);comboSequenceCountOSDText = null;
		GameObject.Destroy(this);
	}

	public virtual   void Main(){
	}

}

/*
 * Drives the game from boot to its first extract turn, then checks the tower: the 18-layer build,
 * brick selection and load colours, arcade colours and boosts, cached and saved tower states,
 * layer merging and its undoing, and the topple into game over. World runs the game and then fills
 * the static component fields, so every test calls it first and reads those fields afterwards.
 * Each test overwrites the fields. Several tests set brick thickness or velocity directly and then
 * call the tower's own update, checking the results it must give for those inputs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerTests : GameTest
{
	/// <summary>
	/// Set by World from GameControlObj, and stale until World has run in the current test.
	/// </summary>
	static GameObject control;
	static TowerSetUp tower;
	static Approx approx;
	static BrickSelect select;
	static TowerStateCache cache;

	// The program's start up to the first turn: boot, then the mode the menu would set, the loading
	// card (tapped away) and the game scene, whose intro builds the tower.
	static void World(bool arcade = false, System.Action profile = null)
	{
		FlowTests.Play(task =>
		{
			// The profile callback runs before the mode is set, so powerup levels it writes are in
			// place when the arcade tower is built.
			profile?.Invoke();
			if (arcade) task.SetGameModeArcade(); else task.SetGameModeClassic();
		});
		control = GameObject.Find("GameControlObj");
		tower = (TowerSetUp)control.GetComponent(typeof(TowerSetUp));
		approx = (Approx)control.GetComponent(typeof(Approx));
		select = (BrickSelect)control.GetComponent(typeof(BrickSelect));
		cache = (TowerStateCache)control.GetComponent(typeof(TowerStateCache));
		// Every caller starts from the extract phase, so a start that ends in any other phase
		// fails here.
		Assert.Equal(GamePhases.iEXTRACT, GameFlow.gamePhase);
	}

	/// <summary>
	/// The colour the brick's renderer shows, which the tests compare against load colours and
	/// arcade colours.
	/// </summary>
	static Color Shown(BrickData b) => b.objRender.renderer.material.GetColor("_Color");

	static Vector3 Pose(BrickData b) => b.obj.transform.position;

	[Fact]
	public void TowerBuildsToFiftyFourBricksInEighteenCrosswiseLayers()
	{
		World();
		Assert.Equal(54, tower.BrickGetCount());
		Assert.Equal(18, tower.height);
		for (int i = 0; i < 18; i++)
		{
			LayerData l = tower.layers[i];
			Assert.Equal(3, l.brickCount);
			Assert.True(l.hasCentreBrick && l.slots.All(s => s));
			Assert.All(l.bricks, b => Assert.Equal(i, b.row));
			// Layers are 0.58 high and centred half a layer up, so layer 5 sits at 5 * 0.58 + 0.29
			// = 3.19.
			Assert.Equal(i * 0.58 + 0.29, l.bricks[0].obj.transform.position.y, 3);
			// Each layer lies across the one below.
			Assert.Equal(0f, Vector3.Dot(l.bricks[0].obj.transform.right, tower.layers[i + 1 < 18 ? i + 1 : i - 1].bricks[0].obj.transform.right), 3);
		}
		// The layers array has one slot past the top, which stays empty until a brick is placed
		// there.
		Assert.Equal(0, tower.layers[18].brickCount);
		// The top layer holds nothing up, so all its loads are zero.
		Assert.All(tower.layers[17].bricks, b => Assert.Equal(0, b.load));
		// Lookup by object returns the brick's own data, and null for an object that is not a
		// brick.
		Assert.Equal(tower.newBricks[40], tower.BrickGetFromObj(tower.newBricks[40].obj));
		Assert.Null(tower.BrickGetFromObj(approx.SATop));
		// The HUD shows height 18 as the digit quads 1 and 8 of the atlas, and the clock.
		OSDClassic hud = OSDManager.classicOSD;
		// Enough frames are run for the HUD to pick up the height and for the clock to reach 0:01.
		EngineHost.Frames(31);
		Assert.Equal(18, hud.score);
		Rect one = OSDMeshUtils.ELEGetRect(hud.mesh.material, OSDElements.eles[27]), eight = OSDMeshUtils.ELEGetRect(hud.mesh.material, OSDElements.eles[34]);
		Assert.Equal(new Vector2(one.x, one.y), hud.mesh.uvs[6 * 4 + 2]);
		Assert.Equal(new Vector2(eight.x, eight.y), hud.mesh.uvs[7 * 4 + 2]);
		Assert.Equal("0:01", hud.scoreOSDTime.guiText.text);
		Assert.Contains(EngineHost.LastScreen, r => r.Kind == "text" && r.Text == "0:01");
	}

	[Fact]
	public void TappingABrickSelectsItAndShowsItsLoad()
	{
		World();
		// The intro leaves the camera at heading 225, where the +x edge brick of layer 10 is in front.
		BrickData target = tower.newBricks[32];
		// Only the third brick of layer 10 is thick, so that brick alone takes the load and
		// reaches 3.
		SetThickness(tower.layers[10], 0, 0, 1);
		Assert.Equal(3, target.load);
		// Screen points from WorldToScreenPoint have y going up, while Tap is given y measured
		// from the top, hence the flip against Screen.height.
		Vector3 screen = Camera.main.WorldToScreenPoint(target.obj.transform.position);
		EngineHost.Tap(screen.x, Screen.height - screen.y);
		EngineHost.Frames(2);
		Assert.Same(target, select.GetSelectedBrickData());
		Assert.Equal(BrickSelect.tightnessColors[3], tower.selectedCornerObj.renderer.material.GetColor("_Color"));
		Assert.Equal(BrickSelect.tightnessColors[3], Shown(target));
		// The layer it rests on shows the load it takes.
		Assert.All(tower.layers[9].bricks, b => Assert.Equal(BrickSelect.tightnessColors[1], Shown(b)));
	}

	[Fact]
	public void SelectingNoBrickClearsTheSelection()
	{
		World();
		// Selecting shows the corner marker, and selecting null must both hide it and leave no
		// selected brick.
		select.BrickSelect_SetSelected(tower.newBricks[32]);
		Assert.True(tower.selectedCornerObj.active);
		select.BrickSelect_SetSelected(null);
		Assert.Null(select.GetSelectedBrickData());
		Assert.False(tower.selectedCornerObj.active);
	}

	[Fact]
	public void ArcadeTowerGetsItsFourColoursAndTheBoughtBoostsOnePerLayer()
	{
		World(true, () =>
		{
			// Powerup indices are one less than the enum values. The levels 3, 2, 1 and 1 add up
			// to the seven boosts counted below.
			ProfileManager.SetPowerupLevel((int)EPowerUp.TIMEBOOST - 1, 3);
			ProfileManager.SetPowerupLevel((int)EPowerUp.REWINDER - 1, 2);
			ProfileManager.SetPowerupLevel((int)EPowerUp.BRICKREPLACER - 1, 1);
			ProfileManager.SetPowerupLevel((int)EPowerUp.LAYERMULTIPLIER - 1, 1);
		});
		ArcadeScript arcade = (ArcadeScript)control.GetComponent(typeof(ArcadeScript));
		// The four colour counts 9, 18, 12 and 15 together cover all 54 bricks.
		Assert.Equal(new[] { 9, 18, 12, 15 }, Enumerable.Range(0, 4).Select(c => arcade.arcadeBrickProperties.Count(p => p.colourID == c)));
		foreach (BrickData b in tower.newBricks)
			Assert.Equal(tower.brickColours[arcade.GetBrickColor(b.id)] * BrickSelect.tightnessColors[b.load], Shown(b));
		BrickData[] marked = tower.newBricks.Where(b => b.boostObj.active).ToArray();
		Assert.Equal(7, marked.Length);
		// Bricks are numbered three to a layer, so id / 3 is the layer, and seven distinct values
		// mean one boost per layer.
		Assert.Equal(7, marked.Select(b => b.id / 3).Distinct().Count());
		Assert.All(marked, b => Assert.NotEqual(PowerUpType.None, arcade.GetBrickType(b.id)));
		// Giving a boosted brick normal properties again also hides its marker.
		arcade.AssignBrickNormalProperties(marked[0].id, -1);
		Assert.False(marked[0].boostObj.active);
	}

	[Fact]
	public void StoredTowerStateComesBackAfterTheTowerChanged()
	{
		World();
		// Slot 0 holds the built tower. Brick 22 comes out of layer 7 and goes on top, making a
		// one-brick layer 18, and brick 5 is shifted; the restore must undo both.
		cache.StoreTowerStateID(0);
		Vector3[] before = tower.newBricks.Select(Pose).ToArray();
		BrickData moved = tower.newBricks[22];
		tower.BrickRemoveFromLayer(moved);
		moved.obj.transform.position = new Vector3(0, 11, 0);
		tower.BrickPlaceOnTop(moved);
		tower.newBricks[5].obj.transform.position += Vector3.right;
		Assert.Equal(18, tower.layers[18].id);
		Assert.Equal(1, tower.layers[18].brickCount);
		cache.RestoreTowerStateID(0);
		Assert.Equal(before, tower.newBricks.Select(Pose).ToArray());
		// Restoring puts the brick back into its old row and layer, empties the added top layer
		// and sets the height back to 18.
		Assert.Equal(7, moved.row);
		Assert.Equal(3, tower.layers[7].brickCount);
		Assert.Contains(moved, tower.layers[7].bricks);
		Assert.Equal(0, tower.layers[18].brickCount);
		Assert.Equal(18, tower.height);
	}

	[Fact]
	public void MoveSavedToAFileLoadsBackTheSameMoveAndTower()
	{
		World();
		cache.StoreTowerStateID(0);
		BrickData brick = tower.newBricks[13];
		tower.BrickRemoveFromLayer(brick);
		brick.obj.transform.position = new Vector3(2, 3, 4);
		MoveRecorder.SetExtracted(brick);
		MoveRecorder.SetTopple(GamePhases.iGAMEOVER);
		MoveRecorder.SetGamePhase(GamePhases.iGAMEOVER);
		// The snapshot is taken right after saving, before the data in memory is spoiled.
		MoveRecorder.SaveMove("TowerTestMove");
		string saved = Snapshot();
		// Clearing the move and damaging one entry in each cached state makes the snapshot differ
		// unless LoadMove reads everything back from the file.
		MoveRecorder.currentMove = new TMoveData();
		cache.towerMain[0].brickCache[7].position = Vector3.zero;
		cache.towerMain[1].layerCache[4].brickCount = 0;
		MoveRecorder.LoadMove("TowerTestMove");
		Assert.Equal(saved, Snapshot());
		Assert.Equal((int)GamePhases.iGAMEOVER, MoveRecorder.currentMove.phase);
		Assert.Equal(13, MoveRecorder.currentMove.brickID);
		Assert.Equal(new Vector3(2, 3, 4), MoveRecorder.currentMove.extractPosition);
		// Slot 1 holds the tower after the removal: brick 13 is out of play with row -1, and its
		// layer 4 is down to two bricks.
		cache.RestoreTowerStateID(1);
		Assert.Equal(-1, brick.row);
		Assert.Equal(2, tower.layers[4].brickCount);
	}

	/// <summary>
	/// Flattens every cached tower state (its height, layer count, each brick's pose and load
	/// fields, each layer's merge state and brick ids) plus the current move into one string, so
	/// any field that differs changes the result.
	/// </summary>
	static string Snapshot() => string.Join(";", cache.towerMain.Select(t => t.height + "," + t.layerBrickCount + "|" +
		string.Join(" ", t.brickCache.Select(c => c.position + "" + c.rotation + c.row + c.layerIndex + c.edge + c.thickness + c.load)) + "|" +
		string.Join(" ", t.layerCache.Select(l => l.id + "," + l.approxed + l.brickCount + string.Join(",", l.bricksIDs))))) + MoveRecorder.currentMove.phase +
		MoveRecorder.currentMove.brickID + MoveRecorder.currentMove.extractPosition + MoveRecorder.currentMove.extractRotation;

	/// <summary>
	/// Thicknesses are given per brick in layer order and must number at least brickCount. The
	/// tower then recomputes the layer's loads and colours.
	/// </summary>
	static void SetThickness(LayerData l, params int[] t)
	{
		for (int i = 0; i < l.brickCount; i++) l.bricks[i].thickness = t[i];
		tower.Layer_VisualiseLoad(l);
	}

	static int[] Loads(LayerData l) => l.bricks.Take(l.brickCount).Select(b => b.load).ToArray();

	[Fact]
	public void LoadComesFromTheThickestBricksHoldingTheLayerAbove()
	{
		World();
		LayerData l = tower.layers[5];
		// Equal thicknesses give each brick load 1. With 2,1,2 the thinner middle brick takes
		// none, and with 0,2,1 the thickest, middle brick alone takes 3.
		SetThickness(l, 1, 1, 1);
		Assert.Equal(new[] { 1, 1, 1 }, Loads(l));
		SetThickness(l, 2, 1, 2);
		Assert.Equal(new[] { 2, 0, 2 }, Loads(l));
		SetThickness(l, 0, 2, 1);
		Assert.Equal(new[] { 0, 3, 0 }, Loads(l));
		// With the middle brick gone, two equal bricks take 2 each, and a lone brick takes 3
		// without any new thickness being set.
		tower.BrickRemoveFromLayer(l.bricks[1]);
		SetThickness(l, 1, 1);
		Assert.Equal(new[] { 2, 2 }, Loads(l));
		tower.BrickRemoveFromLayer(l.bricks[0]);
		Assert.Equal(new[] { 3 }, Loads(l));
		// The top layer holds nothing up, so its loads stay 0 whatever its thickness.
		SetThickness(tower.layers[17], 1, 1, 1);
		Assert.Equal(new[] { 0, 0, 0 }, Loads(tower.layers[17]));
		// bricks[0] is now the lone brick with load 3, shown in the load-3 colour.
		Assert.Equal(BrickSelect.tightnessColors[3], Shown(l.bricks[0]));
	}

	/// <summary>
	/// A freed layer has no merge flags, no parent and no children. Each of its bricks is a free
	/// body again: unparented, non-kinematic, colliding, and with the full 3 by 0.58 by 1 collider.
	/// </summary>
	static void AssertFree(LayerData l)
	{
		Assert.False(l.usingApprox || l.superApprox);
		Assert.Null(l.parentLayer);
		Assert.Equal(0, l.approxChildren);
		foreach (BrickData b in l.bricks.Take(l.brickCount))
		{
			Assert.Null(b.obj.transform.parent);
			Assert.False(b.obj.rigidbody.isKinematic);
			Assert.True(b.obj.rigidbody.detectCollisions);
			Assert.Equal(new Vector3(3, 0.58f, 1), ((BoxCollider)b.obj.collider).size);
		}
	}

	[Fact]
	public void ALayerMergesOnlyWhileItsBricksRestOrMoveTogether()
	{
		World();
		LayerData l = tower.layers[5];
		l.bricks[0].obj.rigidbody.velocity = new Vector3(0.5f, 0, 0);	// one brick slides out of the layer
		// The same merge call is made twice and must refuse while one brick moves apart from the
		// rest.
		approx.SuperApprox_Layers(5, 6, 6);
		Assert.False(l.usingApprox);
		foreach (BrickData b in l.bricks) b.obj.rigidbody.velocity = new Vector3(0.5f, 0, 0);	// the layer sways as one
		approx.SuperApprox_Layers(5, 6, 6);
		Assert.True(l.usingApprox);
	}

	[Fact]
	public void DeApproximateLayerFreesALayerFromEachKindOfMerge()
	{
		World();
		// Merged alone.
		approx.LayerApprox(tower.layers[2]);
		// The test sets usingApprox itself after LayerApprox, so DeApproximateLayer sees a layer
		// marked as merged.
		tower.layers[2].usingApprox = true;
		Assert.NotNull(tower.layers[2].bricks[0].obj.transform.parent ?? tower.layers[2].bricks[1].obj.transform.parent);
		tower.DeApproximateLayer(2);
		AssertFree(tower.layers[2]);
		// Two-brick layer merged on its first brick.
		tower.BrickRemoveFromLayer(tower.layers[4].bricks[1]);
		approx.LayerApprox(tower.layers[4]);
		tower.layers[4].usingApprox = true;
		tower.DeApproximateLayer(4);
		AssertFree(tower.layers[4]);
		// A super group over layers 6..9: a member is taken out, then the base with the rest.
		approx.SuperApprox_LayersForce(6, 10, 10);
		Assert.True(tower.layers[6].superApprox);
		Assert.Same(tower.layers[6], tower.layers[8].parentLayer);
		tower.DeApproximateLayer(8);
		AssertFree(tower.layers[8]);
		tower.DeApproximateLayer(6);
		AssertFree(tower.layers[6]);
		AssertFree(tower.layers[7]);
		Assert.False(Approx.SATopObj[6].active);
		// A merged layer hanging in the group is left merged alone, as LayerRevert leaves it.
		Assert.Same(tower.layers[9], tower.layers[9].parentLayer);
		tower.DeApproximateLayer(9);
		AssertFree(tower.layers[9]);
		// An index past the tower's layers only has to return without throwing.
		tower.DeApproximateLayer(54);
	}

	[Fact]
	public void RevertingEveryMergeFreesALayerMergedAlone()
	{
		World();
		// This call leaves layer 3 merged alone as its own parent, and RevertAll must still free
		// it.
		approx.SuperApprox_Layers(3, 4, 6);
		Assert.Same(tower.layers[3], tower.layers[3].parentLayer);
		approx.Approx_RevertAll();
		AssertFree(tower.layers[3]);
	}

	[Fact]
	public void FallingLayerToppleTheTowerIntoTheGameOverPhases()
	{
		World();
		GameFlow flow = (GameFlow)control.GetComponent(typeof(GameFlow));
		TowerTopple topple = (TowerTopple)control.GetComponent(typeof(TowerTopple));
		// Layer 12 is pushed along +x, slightly downward and faster each frame, for at most eight
		// frames or until the flow leaves the extract phase.
		for (int frame = 1; frame <= 8 && flow.GetGamePhase() == GamePhases.iEXTRACT; frame++)
		{
			foreach (BrickData b in tower.layers[12].bricks) b.obj.rigidbody.velocity = new Vector3(0.8f * frame, -0.1f * frame, 0);
			EngineHost.Frame();
		}
		Assert.Equal(GamePhases.iTOPPLE, flow.GetGamePhase());
		// The topple pivots at the pushed layer and falls in the direction of the push.
		Assert.Equal(12, topple.pivotPoint);
		Assert.Equal(Vector3.right, topple.fallDirection);
		Assert.False(topple.gavityBoost);
	}
}

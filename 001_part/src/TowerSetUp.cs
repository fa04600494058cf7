using UnityEngine;

/// <summary>
/// The tower on GameControlObj: bricksMax bricks in layers of three, each layer laid crosswise to
/// the one below, built one brick at a time after ResetTower. layers[height] is the layer being
/// built on top; height counts the layers below it. Each brick's load (0..3) says how tightly it
/// is held: the thickest bricks of a layer carry the layer above, shared between them. The
/// collapse detector watches every layer's speed and hands a collapse to TowerTopple and GameFlow.
/// </summary>
[System.Serializable]
public class TowerSetUp : MonoBehaviour
{
	public int bricksMax = 54;
	public float brickLength = 3f;
	public float brickHeight = 0.58f;
	public float brickSize = 1f;
	public GameObject brickPrefab;
	public GameObject boostPrefab;
	public GameObject selectedCornerObj;
	public BoxCollider pivotCollider;
	public LayerData[] layers;
	public BrickData[] newBricks;
	public int height;
	public float isUnstable;
	/// <summary>
	/// A layer collapses once it has moved faster than this (squared) and kept speeding up for
	/// collapseTime seconds.
	/// </summary>
	public float collapseVelMagSqr = 1f;
	public float collapseTime = 0.1f;
	/// <summary>
	/// Arcade skins, indexed by eBrickColours.
	/// </summary>
	public Color[] brickColours = new Color[] { new Color(0.71f, 0.36f, 0.36f), new Color(0.33f, 0.64f, 0.43f), new Color(0.57f, 0.31f, 0.67f), new Color(0f, 0.45f, 0.65f) };

	private int brickCount;
	private Color[] brickBase;
	private Approx approx;
	private GameFlow gameFlow;
	private TowerTopple topple;
	private ArcadeScript arcadeScript;

	public virtual void Awake()
	{
		int i;
		FindComponents();
		newBricks = new BrickData[bricksMax];
		brickBase = new Color[bricksMax];
		layers = new LayerData[bricksMax];
		for (i = 0; i < bricksMax; i++)
		{
			brickBase[i] = Color.white;
			layers[i] = new LayerData();
			layers[i].id = i;
			layers[i].bricks = new BrickData[3];
			layers[i].slots = new bool[3];
		}
		if (!pivotCollider)
			pivotCollider = (BoxCollider)gameObject.AddComponent(typeof(BoxCollider));
		pivotCollider.isTrigger = true;
	}

	public virtual void FindComponents()
	{
		approx = (Approx)GetComponent(typeof(Approx));
		gameFlow = (GameFlow)GetComponent(typeof(GameFlow));
		topple = (TowerTopple)GetComponent(typeof(TowerTopple));
		arcadeScript = (ArcadeScript)GetComponent(typeof(ArcadeScript));
	}

	/// <summary>
	/// Empties the tower: every brick is taken out of its layer and out of any merge, and the
	/// gravity a topple changed is put back. The brick objects stay and are re-used by BrickAdd.
	/// </summary>
	public virtual void ResetTower()
	{
		int i;
		FindComponents();
		approx.Main();
		Physics.gravity = new Vector3(0, -9.81f, 0);
		for (i = 0; i < Approx.SATopObj.Length; i++)
		{
			Approx.SATopObj[i].transform.parent = null;
			Approx.SATopObj[i].active = false;
		}
		if (selectedCornerObj)
		{
			selectedCornerObj.transform.parent = null;
			selectedCornerObj.active = false;
		}
		for (i = 0; i < brickCount; i++)
		{
			newBricks[i].obj.transform.parent = null;
			approx.BrickRevertMaster(newBricks[i].obj);
			approx.BrickEnablePhysics(newBricks[i].obj);
			newBricks[i].row = -1;
		}
		for (i = 0; i < layers.Length; i++)
		{
			LayerData layer = layers[i];
			layer.usingApprox = false;
			layer.superApprox = false;
			layer.hasCentreBrick = false;
			layer.parentLayer = null;
			layer.superTop = -1;
			layer.approxChildren = 0;
			layer.brickCount = 0;
			layer.brickMaster = null;
			layer.bricks[0] = layer.bricks[1] = layer.bricks[2] = null;
			layer.slots[0] = layer.slots[1] = layer.slots[2] = false;
			layer.prevVelMagSqr = layer.curVelMagSqr = layer.accel = layer.ad = 0;
			layer.collapse = false;
		}
		height = 0;
		brickCount = 0;
		isUnstable = 0;
	}

	public virtual int BrickGetCount()
	{
		return brickCount;
	}

	/// <summary>
	/// Lays the next brick: brick id goes to layer id / 3, slot id % 3 (slot 1 is the centre).
	/// Even layers run along z, odd layers along x. The first build creates the objects from
	/// brickPrefab; each build gives every brick a new thickness.
	/// </summary>
	public virtual void BrickAdd()
	{
		int id = brickCount;
		int row = id / 3;
		int slot = id % 3;
		BrickData brick = newBricks[id];
		if (brick == null)
			brick = BrickCreate(id);
		brick.thickness = Random.Range(0, 3);
		brick.load = 0;
		brick.obj.transform.position = Layer_SlotPosition(row, slot);
		brick.obj.transform.rotation = Layer_Rotation(row);
		brick.obj.rigidbody.position = brick.obj.transform.position;
		brick.obj.rigidbody.rotation = brick.obj.transform.rotation;
		brick.obj.rigidbody.velocity = Vector3.zero;
		brick.obj.rigidbody.angularVelocity = Vector3.zero;
		brickCount++;
		Layer_AddBrick(layers[row], brick, slot);
		if (arcadeScript && arcadeScript.arcadeBrickProperties != null)
			BrickSetVisual(brick, arcadeScript.GetBrickColor(id));
		if (brickCount == bricksMax)
			for (row = 0; row <= height; row++)
				Layer_VisualiseLoad(layers[row]);
	}

	public virtual BrickData BrickCreate(int id)
	{
		BrickData brick = new BrickData();
		BoxCollider box;
		brick.id = id;
		brick.obj = (GameObject)Instantiate(brickPrefab);
		brick.obj.name = "Brick" + id;
		if (!brick.obj.rigidbody)
			brick.obj.AddComponent(typeof(Rigidbody));
		box = (BoxCollider)brick.obj.GetComponent(typeof(BoxCollider));
		if (!box)
			box = (BoxCollider)brick.obj.AddComponent(typeof(BoxCollider));
		box.size = new Vector3(brickLength, brickHeight, brickSize);
		brick.objRender = brick.obj.transform.childCount > 0 ? brick.obj.transform.GetChild(0).gameObject : brick.obj;
		if (boostPrefab)
		{
			brick.boostObj = (GameObject)Instantiate(boostPrefab);
			brick.boostObj.transform.parent = brick.obj.transform;
			brick.boostObj.transform.localPosition = Vector3.zero;
			brick.boostObj.active = false;
		}
		newBricks[id] = brick;
		return brick;
	}

	public virtual Quaternion Layer_Rotation(int row)
	{
		return (row & 1) == 0 ? Quaternion.Euler(0, 90, 0) : Quaternion.identity;
	}

	public virtual Vector3 Layer_SlotPosition(int row, int slot)
	{
		float offset = (slot - 1) * brickSize;
		float y = (row + 0.5f) * brickHeight;
		return (row & 1) == 0 ? new Vector3(offset, y, 0) : new Vector3(0, y, offset);
	}

	public virtual void Layer_AddBrick(LayerData layer, BrickData brick, int slot)
	{
		layer.bricks[layer.brickCount] = brick;
		layer.brickCount++;
		layer.slots[slot] = true;
		if (slot == 1)
			layer.hasCentreBrick = true;
		brick.row = layer.id;
		brick.layerIndex = slot;
		brick.edge = slot == 1 ? 0 : 1;
		if (layer.id == height && layer.brickCount == 3)
			height++;
	}

	/// <summary>
	/// Puts a brick that was laid on the top into the layer being built, in the free slot nearest
	/// to where it lies, and shows the new loads below it.
	/// </summary>
	public virtual void BrickPlaceOnTop(BrickData brick)
	{
		LayerData layer = layers[height];
		int slot;
		int best = -1;
		Vector3 centre = height > 0 ? Tower_GetLayerAveragePosition(layers[height - 1]) : Vector3.zero;
		Vector3 local = brick.obj.transform.position - centre;
		float offset = (height & 1) == 0 ? local.x : local.z;
		DeApproximateLayer(height);
		for (slot = 0; slot < 3; slot++)
			if (!layer.slots[slot] && (best < 0 || Mathf.Abs(offset - (slot - 1) * brickSize) < Mathf.Abs(offset - (best - 1) * brickSize)))
				best = slot;
		Layer_AddBrick(layer, brick, best);
		for (slot = Mathf.Max(0, layer.id - 1); slot <= layer.id; slot++)
			Layer_VisualiseLoad(layers[slot]);
	}

	public virtual BrickData BrickGetFromObj(GameObject obj)
	{
		int i;
		for (i = 0; i < brickCount; i++)
			if (newBricks[i].obj == obj)
				return newBricks[i];
		return null;
	}

	public virtual BrickData BrickGetFromIndex(int index)
	{
		return newBricks[index];
	}

	/// <summary>
	/// Takes the brick out of its layer (un-merging the layer first) and marks it loose (row -1).
	/// </summary>
	public virtual void BrickRemoveFromLayer(BrickData brick)
	{
		LayerData layer = layers[brick.row];
		int i;
		int j = 0;
		DeApproximateLayer(brick.row);
		for (i = 0; i < layer.brickCount; i++)
			if (layer.bricks[i] != brick)
				layer.bricks[j++] = layer.bricks[i];
		for (i = j; i < 3; i++)
			layer.bricks[i] = null;
		layer.brickCount = j;
		layer.slots[brick.layerIndex] = false;
		if (brick.layerIndex == 1)
			layer.hasCentreBrick = false;
		brick.row = -1;
		Layer_VisualiseLoad(layer);
	}

	/// <summary>
	/// Arcade skin (colour 0..3) and the boost marker of the brick's power-up, if it has one.
	/// </summary>
	public virtual void BrickSetVisual(BrickData brick, int colourID)
	{
		brickBase[brick.id] = colourID >= 0 && colourID < brickColours.Length ? brickColours[colourID] : Color.white;
		if (brick.boostObj)
			brick.boostObj.active = arcadeScript && arcadeScript.GetBrickType(brick.id) != PowerUpType.None;
		BrickTint(brick, BrickSelect.tightnessColors[brick.load]);
	}

	public virtual void BrickTint(BrickData brick, Color tint)
	{
		if (brick.objRender && brick.objRender.renderer)
			brick.objRender.renderer.material.SetColor("_Color", brickBase[brick.id] * tint);
	}

	/// <summary>
	/// Works out each brick's load and shows it. A layer with nothing above carries nothing. Else
	/// the thickest bricks hold the layer above: one alone gets load 3, two get 2 each, three get
	/// 1 each; thinner bricks are loose (0).
	/// </summary>
	public virtual void Layer_VisualiseLoad(LayerData layer)
	{
		int i;
		int thickest = -1;
		int holders = 0;
		bool loaded = layer.id + 1 < layers.Length && layers[layer.id + 1].brickCount > 0;
		for (i = 0; i < layer.brickCount; i++)
			thickest = Mathf.Max(thickest, layer.bricks[i].thickness);
		for (i = 0; i < layer.brickCount; i++)
			if (layer.bricks[i].thickness == thickest)
				holders++;
		for (i = 0; i < layer.brickCount; i++)
		{
			layer.bricks[i].load = loaded && layer.bricks[i].thickness == thickest ? 4 - holders : 0;
			BrickTint(layer.bricks[i], BrickSelect.tightnessColors[layer.bricks[i].load]);
		}
	}

	/// <summary>
	/// Shows one load level on the whole layer; the bricks' loads stay as they are.
	/// </summary>
	public virtual void Layer_VisualiseLoadSpecific(LayerData layer, int load)
	{
		int i;
		for (i = 0; i < layer.brickCount; i++)
			BrickTint(layer.bricks[i], BrickSelect.tightnessColors[load]);
	}

	/// <summary>
	/// Shows each brick's load at the given strength: 0 shows none, 1 the full load colour.
	/// </summary>
	public virtual void Layer_VisualiseLoadSpecific2(LayerData layer, float value)
	{
		int i;
		for (i = 0; i < layer.brickCount; i++)
			BrickTint(layer.bricks[i], Color.Lerp(Color.white, BrickSelect.tightnessColors[layer.bricks[i].load], value));
	}

	/// <summary>
	/// Returns the layer to free per-brick physics, whatever merge it is in. A super base is
	/// reverted as a group; a layer hanging in someone's group is detached (LayerRevert may then
	/// merge it alone again); a layer merged alone is reverted and its flags cleared.
	/// </summary>
	public virtual void DeApproximateLayer(int row)
	{
		if (row < 0 || row >= layers.Length)
			return;
		LayerData layer = layers[row];
		if (layer.superApprox)
			approx.SuperApprox_Revert(layer);
		if (layer.parentLayer != null && layer.parentLayer != layer)
			approx.LayerRevert(layer);
		if (layer.usingApprox)
		{
			approx.LayerRevert(layer);
			layer.usingApprox = false;
			layer.parentLayer = null;
		}
	}

	public virtual Vector3 Tower_GetLayerAveragePosition(LayerData layer)
	{
		int i;
		Vector3 sum = Vector3.zero;
		for (i = 0; i < layer.brickCount; i++)
			sum += layer.bricks[i].obj.transform.position;
		return sum / layer.brickCount;
	}

	public virtual BrickData Tower_GetNearestAveragePosition(LayerData layer)
	{
		int i;
		BrickData nearest = null;
		float best = 0;
		Vector3 average = Tower_GetLayerAveragePosition(layer);
		for (i = 0; i < layer.brickCount; i++)
		{
			float d = (layer.bricks[i].obj.transform.position - average).sqrMagnitude;
			if (nearest == null || d < best)
			{
				nearest = layer.bricks[i];
				best = d;
			}
		}
		return nearest;
	}

	/// <summary>
	/// World centre of gravity of layers layerId..superTop (inclusive); every brick weighs the
	/// same.
	/// </summary>
	public virtual Vector3 COGlayers(int layerId, int superTop)
	{
		int i;
		int j;
		int count = 0;
		Vector3 sum = Vector3.zero;
		for (i = layerId; i <= superTop; i++)
			for (j = 0; j < layers[i].brickCount; j++)
			{
				sum += layers[i].bricks[j].obj.transform.position;
				count++;
			}
		return count > 0 ? sum / count : sum;
	}

	/// <summary>
	/// Angle between two up axes, in radians.
	/// </summary>
	public virtual float UpVec_Diff(Vector3 a, Vector3 b)
	{
		return Mathf.Acos(Mathf.Clamp(Vector3.Dot(a.normalized, b.normalized), -1f, 1f));
	}

	/// <summary>
	/// True when the brick's centre lies over one of the layer's bricks, so that brick holds it.
	/// </summary>
	public virtual bool _CheckPivotBrick(BrickData brick, LayerData layer)
	{
		int i;
		for (i = 0; i < layer.brickCount; i++)
		{
			Vector3 local = layer.bricks[i].obj.transform.InverseTransformPoint(brick.obj.transform.position);
			if (local.y > 0 && Mathf.Abs(local.x) <= brickLength * 0.5f && Mathf.Abs(local.z) <= brickSize * 0.5f)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Layers below the top that stand on their centre brick alone.
	/// </summary>
	public virtual int Tower_FindPivotCount()
	{
		int i;
		int count = 0;
		for (i = 0; i < height; i++)
			if (layers[i].brickCount == 1 && layers[i].hasCentreBrick)
				count++;
		return count;
	}

	/// <summary>
	/// The collapse detector runs once the tower stands, in the phases of play (below 10, as
	/// GroundPlane counts them); see Tower_CheckCollapse.
	/// </summary>
	public virtual void FixedUpdate()
	{
		int row;
		if (brickCount < bricksMax || Time.deltaTime <= 0)
			return;
		if ((int)GameFlow.gamePhase >= 10)
			return;
		row = Tower_CheckCollapse(Time.deltaTime);
		if (row >= 0)
			Tower_Collapse(layers[row]);
	}

	/// <summary>
	/// Measures every layer's speed this step and returns the lowest collapsing layer, or -1.
	/// isUnstable follows the fastest layer, reaching 3 at the collapse speed.
	/// </summary>
	public virtual int Tower_CheckCollapse(float dt)
	{
		int i;
		int collapsed = -1;
		float fastest = 0;
		for (i = 0; i <= height && i < layers.Length; i++)
		{
			LayerData layer = layers[i];
			layer.prevVelMagSqr = layer.curVelMagSqr;
			layer.curVelMagSqr = Layer_Velocity(layer).sqrMagnitude;
			fastest = Mathf.Max(fastest, layer.curVelMagSqr);
			if (Layer_CheckCollapse(layer, dt) && collapsed < 0)
				collapsed = i;
		}
		isUnstable = Mathf.Sqrt(fastest / collapseVelMagSqr) * 3f;
		return collapsed;
	}

	/// <summary>
	/// The rule: accel is the change of squared speed per second; ad adds up the time the layer
	/// has been both faster than the collapse speed and speeding up. A tower settling after a knock
	/// slows down and never collapses; a falling one keeps speeding up.
	/// </summary>
	public virtual bool Layer_CheckCollapse(LayerData layer, float dt)
	{
		layer.accel = (layer.curVelMagSqr - layer.prevVelMagSqr) / dt;
		if (layer.curVelMagSqr > collapseVelMagSqr && layer.accel > 0)
			layer.ad += dt;
		else
			layer.ad = 0;
		layer.collapse = layer.ad >= collapseTime;
		return layer.collapse;
	}

	/// <summary>
	/// The velocity of the layer's fastest brick; a merged brick moves with the body it hangs
	/// from. The dragged brick is the player's and does not count.
	/// </summary>
	public virtual Vector3 Layer_Velocity(LayerData layer)
	{
		int i;
		Vector3 fastest = Vector3.zero;
		for (i = 0; i < layer.brickCount; i++)
		{
			GameObject obj = layer.bricks[i].obj;
			if (layer.bricks[i] == DragRigidbody.brick)
				continue;
			if (obj.transform.parent != null)
				obj = obj.transform.parent.gameObject;
			if (obj.rigidbody && obj.rigidbody.velocity.sqrMagnitude > fastest.sqrMagnitude)
				fastest = obj.rigidbody.velocity;
		}
		return fastest;
	}

	/// <summary>
	/// The tower falls the way the collapsing layer moves, pivoting on that layer. A layer that
	/// sinks more than it slides gets the gravity boost so the topple goes over.
	/// </summary>
	public virtual void Tower_Collapse(LayerData layer)
	{
		Vector3 dir = Layer_Velocity(layer);
		dir.y = 0;
		topple.SetDirection(dir);
		topple.SetLayer(layer.id);
		topple.SetGravityBoost(dir.sqrMagnitude < collapseVelMagSqr);
		gameFlow.SetGamePhase_GameOver();
	}
}

using System;
using UnityEngine;

/// <summary>
/// Placement of the extracted brick on top: it hovers over the tower until the player carries it,
/// falls when let go, and joins the top layer once its BrickReplaceScript accepts the rest.
/// </summary>
[Serializable]
public class Replace : MonoBehaviour
{
	public GameFlow gameFlow;
	public TowerSetUp towerSetUp;
	public BrickSelect brickSelect;
	public InputMgr inputMgr;
	public DragRigidbody dragger;
	public ArcadeScript arcadeScript;
	public TaskManagerScript taskMgr;
	public bool carried;
	public bool falling;
	public float fallSpeed;
	public float gravity = 9.81f;
	/// Bricks settle this far into what they land on, so the contact is reported.
	public float contactDepth = 0.01f;

	public virtual void Awake()
	{
		GameObject app = GameObject.Find("ApplicationController");
		if (app) taskMgr = (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
		gameFlow = (GameFlow)GetComponent(typeof(GameFlow));
		towerSetUp = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		brickSelect = (BrickSelect)GetComponent(typeof(BrickSelect));
		inputMgr = (InputMgr)GetComponent(typeof(InputMgr));
		dragger = (DragRigidbody)GetComponent(typeof(DragRigidbody));
		arcadeScript = (ArcadeScript)GetComponent(typeof(ArcadeScript));
	}

	/// Two layers above the top, over a free place of the layer being built (the centre first).
	public virtual Vector3 HoverPosition()
	{
		LayerData top = towerSetUp.layers[towerSetUp.height];
		int slot = !top.slots[1] ? 1 : !top.slots[0] ? 0 : 2;
		Vector3 pos = towerSetUp.Layer_SlotPosition(towerSetUp.height, slot);
		pos.y = (towerSetUp.height + 2) * 0.58f;
		return pos;
	}

	/// Crosswise to the last complete layer, as the layer being built lies.
	public virtual Quaternion TopRotation()
	{
		return towerSetUp.Layer_Rotation(towerSetUp.height);
	}

	/// <summary>
	/// (Re)starts the placement: the brick hovers over the tower again with its placement script.
	/// </summary>
	public virtual void Replace_Start()
	{
		BrickData brick = brickSelect.GetSelectedBrickData();
		if (brick == null) return;
		dragger.Terminate();
		carried = falling = false;
		brick.obj.transform.position = HoverPosition();
		brick.obj.transform.rotation = TopRotation();
		if (!(bool)brick.obj.GetComponent(typeof(BrickReplaceScript))) brick.obj.AddComponent(typeof(BrickReplaceScript));
		gameFlow.SetGamePhase(GamePhases.iREPLACE);
	}

	public virtual void Replace_Update()
	{
		BrickData brick = brickSelect.GetSelectedBrickData();
		if (brick == null) return;
		// BrickReplaceScript removes itself once the brick rests on the top as a placement.
		if (!(bool)brick.obj.GetComponent(typeof(BrickReplaceScript)))
		{
			Accept(brick);
			return;
		}
		if (DragRigidbody.brick != null)
		{
			carried = true;
			return;
		}
		if (carried)
		{
			carried = false;
			falling = true;
			fallSpeed = 0;
		}
		if (inputMgr.InpMgr_GetTouchPressed(0))
		{
			RaycastHit hit = new RaycastHit();
			if (brick.obj.collider.Raycast(Camera.main.ScreenPointToRay(inputMgr.InpMgr_GetTouchPos(0)), out hit, 100))
			{
				falling = false;
				dragger.Drag_Begin(brick, Vector3.zero, hit.point, 0);
				return;
			}
		}
		if (falling)
			Fall(brick);
		else
			brick.obj.rigidbody.velocity = Vector3.zero;
	}

	/// <summary>
	/// One step of the fall, tested under the middle and both ends of the brick; it stops in
	/// contact with the first thing below, a brick or the ground.
	/// </summary>
	public virtual void Fall(BrickData brick)
	{
		Transform t = brick.obj.transform;
		Vector3 along = (Vector3)t.localToWorldMatrix.GetColumn(0);
		float step;
		float nearest = float.MaxValue;
		fallSpeed += gravity * Time.deltaTime;
		step = fallSpeed * Time.deltaTime;
		for (int i = -1; i <= 1; i++)
		{
			Vector3 from = t.position + along.normalized * (i * towerSetUp.brickLength * 0.45f) - Vector3.up * (towerSetUp.brickHeight * 0.5f + 0.001f);
			float d = GroundDistance(from, step + contactDepth);
			if (d < nearest) nearest = d;
		}
		Vector3 pos = t.position;
		if (nearest <= step + contactDepth)
		{
			pos.y -= nearest + contactDepth;
			falling = false;
		}
		else
			pos.y -= step;
		t.position = pos;
		brick.obj.rigidbody.velocity = new Vector3(0, -fallSpeed, 0);
	}

	/// Distance down to the nearest collider other than the touch proxies and the pick box.
	public virtual float GroundDistance(Vector3 from, float range)
	{
		RaycastHit hit = new RaycastHit();
		float skipped = 0;
		while (Physics.Raycast(new Ray(from, -Vector3.up), out hit, range - skipped, ~256))
		{
			if (hit.collider != towerSetUp.pivotCollider) return skipped + hit.distance;
			skipped += hit.distance + towerSetUp.brickHeight + 0.01f;
			from = hit.point - Vector3.up * (towerSetUp.brickHeight + 0.01f);
		}
		return float.MaxValue;
	}

	/// <summary>
	/// The brick joins the layer being built, settled onto the one below; a third brick completes
	/// the layer and raises the height. Then the tower is left to settle.
	/// </summary>
	public virtual void Accept(BrickData brick)
	{
		int height = towerSetUp.height;
		Vector3 pos = brick.obj.transform.position;
		pos.y = towerSetUp.layers[height - 1].bricks[0].obj.transform.position.y + towerSetUp.brickHeight;
		brick.obj.transform.position = pos;
		brick.obj.rigidbody.velocity = Vector3.zero;
		towerSetUp.BrickPlaceOnTop(brick);
		StatLog.LogStat(EStatItem.PLACED_BLOCK, 0);
		MoveRecorder.SetReplaced();
		if (taskMgr.GetGameModeArcade()) arcadeScript.SetBlockSuccessfullyPlacedOnTop();
		if (towerSetUp.height > height)
		{
			StatLog.LogStat(EStatItem.GOT_LAYER, 0);
			if (taskMgr.GetGameModeArcade()) arcadeScript.SetNewLayerCompleted();
		}
		OSDManager.ClassicSetBricks(towerSetUp.layers[towerSetUp.height].brickCount);
		brickSelect.Clear_Selected();
		gameFlow.SetGamePhase(GamePhases.iWAITFORSTABLE);
	}
}

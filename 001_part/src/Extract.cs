using System;
using UnityEngine;

/// <summary>
/// Extraction: picking a brick, pulling or pushing it out of its layer, then carrying it over the
/// top of the tower for the placement.
/// </summary>
[Serializable]
public class Extract : MonoBehaviour
{
	public GameFlow gameFlow;
	public TowerSetUp towerSetUp;
	public BrickSelect brickSelect;
	public InputMgr inputMgr;
	public DragRigidbody dragger;
	public Replace replace;
	public ArcadeScript arcadeScript;
	public TaskManagerScript taskMgr;
	public bool pressedOffBrick;
	public float transDuration = 0.5f;
	public float transTime;
	public Vector3 transStart;
	public Quaternion transStartRot;

	public virtual void Awake()
	{
		GameObject app = GameObject.Find("ApplicationController");
		if (app) taskMgr = (TaskManagerScript)app.GetComponent(typeof(TaskManagerScript));
		gameFlow = (GameFlow)GetComponent(typeof(GameFlow));
		towerSetUp = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		brickSelect = (BrickSelect)GetComponent(typeof(BrickSelect));
		inputMgr = (InputMgr)GetComponent(typeof(InputMgr));
		dragger = (DragRigidbody)GetComponent(typeof(DragRigidbody));
		replace = (Replace)GetComponent(typeof(Replace));
		arcadeScript = (ArcadeScript)GetComponent(typeof(ArcadeScript));
	}

	/// <summary>
	/// The brick face (0 +x end, 1 +z side, 2 -x end, 3 -z side, as BrickSelect numbers them) that
	/// faces the camera; with endsOnly one of the two ends.
	/// </summary>
	public virtual int EdgeFacingCam(BrickData brick, bool endsOnly)
	{
		Vector3 toCam = brick.obj.transform.InverseTransformPoint(Camera.main.transform.position);
		if (endsOnly || Mathf.Abs(toCam.x) > Mathf.Abs(toCam.z))
			return toCam.x > 0 ? 0 : 2;
		return toCam.z > 0 ? 1 : 3;
	}

	public virtual void Extract_Update()
	{
		if (gameFlow.GetGamePhase() == GamePhases.iTRANSITION)
		{
			Transition();
			return;
		}
		BrickData selected = brickSelect.GetSelectedBrickData();
		if (DragRigidbody.brick != null)
		{
			if (Mathf.Abs(dragger.travel) >= towerSetUp.brickLength) Extracted(selected);
			return;
		}
		if (inputMgr.InpMgr_GetTouchPressed(0))
		{
			pressedOffBrick = false;
			if (selected != null)
			{
				// A press on the selected brick renews its hit (arcade parameters), then grabs it.
				brickSelect.CheckForCurrentBrick();
				RaycastHit hit = brickSelect.CheckForCurrentBrick2(BrickBox());
				if (hit.collider != null)
				{
					Pull(selected, hit.point);
					return;
				}
			}
			brickSelect.UpdateTouchColliders();
			BrickData touched = brickSelect.BrickUnder(inputMgr.InpMgr_GetTouchPos(0));
			brickSelect.EndTouchColliders();
			// The top complete layer and the one being built are not played from.
			if (touched != null && touched.row >= 0 && touched.row < towerSetUp.height - 1)
			{
				Select(touched);
				Pull(touched, brickSelect.brickSelectWorldPosition);
			}
			else	// a press on a HUD element (the OSD's own hit test) is not a tap off the brick
				pressedOffBrick = OSDMeshUtils.PointInQuad(taskMgr.GetGameModeArcade() ? OSDManager.arcadeOSD.mesh : OSDManager.classicOSD.mesh,
					Vector3.Scale(inputMgr.InpMgr_GetTouchPos(0), TaskManagerScript.resolutionScale)) < 0;
		}
		else if (inputMgr.InpMgr_GetTouchReleased(0) && pressedOffBrick)
		{
			pressedOffBrick = false;
			if (selected != null && inputMgr.InpMgr_GetTouchMove(0).magnitude <= 12)
			{
				brickSelect.Clear_Selected();
				StatLog.LogStat(EStatItem.BLOCK_DESELECTED, 0);
			}
		}
	}

	public virtual Vector3 BrickBox()
	{
		return new Vector3(towerSetUp.brickLength, towerSetUp.brickHeight, towerSetUp.brickSize);
	}

	public virtual void Select(BrickData brick)
	{
		brickSelect.BrickSelect_SetSelected(brick);
		brickSelect.SetSelection(brick, brickSelect.CheckForCurrentBrick2(BrickBox()));
		brickSelect.BS_SetApproxForInteractions();
		brickSelect.BrickSelect_SetCamera();
		StatLog.LogStat(EStatItem.BLOCK_SELECTED, 0);
	}

	public virtual void Pull(BrickData brick, Vector3 grabPoint)
	{
		Vector3 axis = (Vector3)brick.obj.transform.localToWorldMatrix.GetColumn(0);
		dragger.Drag_Begin(brick, axis.normalized, grabPoint, towerSetUp.brickLength);
	}

	/// <summary>
	/// The brick has left its layer: the removal is logged and recorded, scored in arcade, and the
	/// brick starts its move to the top.
	/// </summary>
	public virtual void Extracted(BrickData brick)
	{
		dragger.Terminate();
		StatLog.LogStat(brick.edge == 1 ? EStatItem.EDGE_BLOCK_REMOVED : EStatItem.CENTER_BLOCK_REMOVED, 0);
		MoveRecorder.SetExtracted(brick);
		if (taskMgr.GetGameModeArcade()) arcadeScript.SetBlockSuccessfullyRemoved();
		towerSetUp.BrickRemoveFromLayer(brick);
		transStart = brick.obj.transform.position;
		transStartRot = brick.obj.transform.rotation;
		transTime = 0;
		gameFlow.SetGamePhase(GamePhases.iTRANSITION);
	}

	public virtual void Transition()
	{
		BrickData brick = brickSelect.GetSelectedBrickData();
		float k;
		transTime += Time.deltaTime;
		k = Mathf.Clamp01(transTime / transDuration);
		brick.obj.transform.position = Vector3.Lerp(transStart, replace.HoverPosition(), k);
		brick.obj.transform.rotation = Quaternion.Slerp(transStartRot, replace.TopRotation(), k);
		if (k >= 1)
		{
			brickSelect.SetSelectedFace(EdgeFacingCam(brick, false));
			brickSelect.BrickSelect_SetCamera3();
			replace.Replace_Start();
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// The player's own view: a one-finger drag away from any brick orbits the tower (left/right) and
/// moves the view up and down it. The motion camera, when on, keeps the heading.
/// </summary>
[Serializable]
public class UserCamera : MonoBehaviour
{
	public MasterCamera camMaster;
	public GyroCam gyroCam;
	public InputMgr inputMgr;
	public GameFlow gameFlow;
	public float headingPerPixel = 0.3f;
	public float heightPerPixel = 0.02f;
	public bool orbiting;

	public virtual void Awake()
	{
		camMaster = (MasterCamera)GetComponent(typeof(MasterCamera));
		gyroCam = (GyroCam)GetComponent(typeof(GyroCam));
	}

	public virtual void Update()
	{
		GamePhases phase;
		Vector3 delta;
		if (!(bool)inputMgr)
		{
			GameObject control = GameObject.Find("GameControlObj");
			if (!(bool)control) return;
			inputMgr = (InputMgr)control.GetComponent(typeof(InputMgr));
			gameFlow = (GameFlow)control.GetComponent(typeof(GameFlow));
		}
		phase = gameFlow.GetGamePhase();
		if (inputMgr.inpTouchedMove == null || inputMgr.InpMgr_GetTouchCount() != 1 || DragRigidbody.brick != null ||
			(phase != GamePhases.iEXTRACT && phase != GamePhases.iREPLACE && phase != GamePhases.iWAITFORSTABLE))
		{
			orbiting = false;
			return;
		}
		if (inputMgr.InpMgr_GetTouchPressed(0)) orbiting = false;
		if (!inputMgr.InpMgr_GetTouch(0)) return;
		// Like a tap on a brick, a touch only becomes a drag after 12 pixels.
		if (inputMgr.InpMgr_GetTouchMove(0).magnitude > 12) orbiting = true;
		if (!orbiting) return;
		delta = inputMgr.InpMgr_GetTouchDelta(0);
		if (!gyroCam.enabled) camMaster.camDestHeading += delta.x * headingPerPixel;
		camMaster.camDestFocalPoint.y -= delta.y * heightPerPixel;
		camMaster.camDestPosition.y -= delta.y * heightPerPixel;
	}
}

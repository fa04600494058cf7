/*
 * Turns a two-finger pinch into changes of MasterCamera.camDestDistance, keeping that distance
 * between minDistance and maxDistance.
 */
using System;
using UnityEngine;

/// <summary>
/// Two-finger pinch: spreading the fingers brings the camera closer to the tower.
/// </summary>
[Serializable]
public class ZoomCamera : MonoBehaviour
{
	public MasterCamera camMaster;
	public InputMgr inputMgr;
	public float distancePerPixel = 0.02f;
	public float minDistance = 6f;
	public float maxDistance = 20f;
	public bool pinching;
	public float lastSpread;

	public virtual void Awake()
	{
		camMaster = (MasterCamera)GetComponent(typeof(MasterCamera));
	}

	public virtual void Update()
	{
		float spread;
		// The InputMgr is looked up on GameControlObj on each frame until it is found; while no
		// such object exists, the frame does nothing.
		if (!inputMgr)
		{
			GameObject control = GameObject.Find("GameControlObj");
			if (!control) return;
			inputMgr = (InputMgr)control.GetComponent(typeof(InputMgr));
		}
		if (inputMgr.inpTouchedPos == null || inputMgr.InpMgr_GetTouchCount() != 2 || !inputMgr.InpMgr_GetTouch(0) || !inputMgr.InpMgr_GetTouch(1))
		{
			pinching = false;
			return;
		}
		spread = (inputMgr.InpMgr_GetTouchPos(0) - inputMgr.InpMgr_GetTouchPos(1)).magnitude;
		// The first two-finger frame only records the spread. For example, a spread growing from
		// 100 to 150 pixels cuts the distance by 50 × 0.02 = 1.
		if (pinching)
			camMaster.camDestDistance = Mathf.Clamp(camMaster.camDestDistance - (spread - lastSpread) * distancePerPixel, minDistance, maxDistance);
		pinching = true;
		lastSpread = spread;
	}
}

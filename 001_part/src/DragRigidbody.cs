using System;
using UnityEngine;

/// <summary>
/// Moves the brick held by touch 0: along its own axis while it is pulled out of the tower, or in
/// the upright plane facing the camera while it is carried to the top. Releasing ends the drag.
/// </summary>
[Serializable]
public class DragRigidbody : MonoBehaviour
{
	public static BrickData brick;

	public InputMgr inputMgr;
	/// Pull axis in world space; zero for the carry in the camera plane.
	public Vector3 axis;
	public float limit;
	public float travel;
	public Vector3 startPosition;
	public Vector3 grabOffset;
	public Vector3 planeNormal;
	public Vector3 touchStart;
	/// Touch pixels per world unit when the pull axis points into the screen.
	public float pixelsPerUnit = 50f;

	public virtual void Awake()
	{
		inputMgr = (InputMgr)GetComponent(typeof(InputMgr));
		brick = null;
	}

	public virtual void Drag_Begin(BrickData dragged, Vector3 pullAxis, Vector3 grabPoint, float pullLimit)
	{
		Vector3 forward = Camera.main.transform.rotation * Vector3.forward;
		brick = dragged;
		axis = pullAxis;
		limit = pullLimit;
		travel = 0;
		startPosition = dragged.obj.transform.position;
		grabOffset = startPosition - grabPoint;
		touchStart = inputMgr.InpMgr_GetTouchPos(0);
		forward.y = 0;
		planeNormal = forward.normalized;
	}

	public virtual void Terminate()
	{
		if (brick != null && (bool)brick.obj) brick.obj.rigidbody.velocity = Vector3.zero;
		brick = null;
	}

	public virtual void Drag_Update()
	{
		if (brick == null) return;
		if (!inputMgr.InpMgr_GetTouch(0))
		{
			Terminate();
			return;
		}
		Vector3 old = brick.obj.transform.position;
		Vector3 pos = axis == Vector3.zero ? InPlane() : AlongAxis();
		brick.obj.transform.position = pos;
		brick.obj.rigidbody.velocity = Time.deltaTime > 0 ? (pos - old) / Time.deltaTime : Vector3.zero;
	}

	/// Touch movement projected on the screen direction of the axis; an axis seen end-on is pulled
	/// toward the camera by dragging down.
	public virtual Vector3 AlongAxis()
	{
		Camera cam = Camera.main;
		Vector3 s0 = cam.WorldToScreenPoint(startPosition);
		Vector3 s1 = cam.WorldToScreenPoint(startPosition + axis);
		Vector3 screenAxis = new Vector3(s1.x - s0.x, s1.y - s0.y, 0);
		Vector3 move = inputMgr.InpMgr_GetTouchPos(0) - touchStart;
		move.z = 0;
		float len2 = screenAxis.sqrMagnitude;
		if (len2 > 400)
			travel = Vector3.Dot(move, screenAxis) / len2;
		else
			travel = -move.y / pixelsPerUnit * (Vector3.Dot(axis, cam.transform.position - startPosition) >= 0 ? 1 : -1);
		travel = Mathf.Clamp(travel, -limit, limit);
		return startPosition + axis * travel;
	}

	public virtual Vector3 InPlane()
	{
		Ray ray = Camera.main.ScreenPointToRay(inputMgr.InpMgr_GetTouchPos(0));
		Vector3 grab = startPosition - grabOffset;
		float denom = Vector3.Dot(ray.direction, planeNormal);
		if (Mathf.Abs(denom) < 0.0001f) return brick.obj.transform.position;
		float t = Vector3.Dot(grab - ray.origin, planeNormal) / denom;
		return ray.origin + ray.direction * t + grabOffset;
	}
}

/*
 * Serializable record of one move: its phase, brick ID, and extraction position and rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class TMoveData
{
	public int phase;

	public int brickID;

	public Vector3 extractPosition;

	public Quaternion extractRotation;
}

/*
 * Plain serializable record of a coin's in-use flag, position, velocity and frame.
 */
using System;
using UnityEngine;

[Serializable]
public class TCoin
{
	public bool used;

	public Vector3 pos;

	public Vector3 vel;

	public float frame;
}

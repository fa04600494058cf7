/*
 * Holds a brick's colour ID and power-up type as serializable data.
 */
using System;
using System.Runtime.CompilerServices;


using UnityEngine;

[Serializable]
public class BrickProperties
{
	public int colourID;
	public PowerUpType type;
}

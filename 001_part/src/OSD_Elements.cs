using UnityEngine;
using System; // System.Serializable

[System.Serializable]
public class OSD_Elements{
	//uv left, right, top, bottom
	public Vector2 uvBL, uvTR;
}

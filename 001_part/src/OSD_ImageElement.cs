using UnityEngine;
using System; // System.Serializable

/// <summary>
/// Pairs a GameObject with the GUITexture it holds.
/// </summary>
[System.Serializable]
public class OSD_ImageElement {
	//gameobject for mesh and text element
	public GameObject go;
	public GUITexture guiTexture;


}

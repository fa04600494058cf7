using UnityEngine;
using System; // System.Serializable

/// <summary>
/// Pairs a GameObject with the GUIText it holds.
/// </summary>
[System.Serializable]
public class OSD_TextElement {
	//gameobject for mesh and text element
	public GameObject go;
	public GUIText guiText;

}

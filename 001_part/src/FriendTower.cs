using System;
using UnityEngine;

/// <summary>
/// Friend comparison: a marker at the height of the friend's best tower, with the friend's name
/// and layers beside it on the HUD. Off until shown.
/// </summary>
[Serializable]
public class FriendTower : MonoBehaviour
{
	private GameObject marker;
	private OSD_TextElement label;

	public virtual void Awake()
	{
		enabled = false;
	}

	public virtual void Show(int score, string name)
	{
		if (!(bool)marker) marker = (GameObject)Instantiate(Resources.Load("models/FriendTarget"), Vector3.zero, Quaternion.identity);
		if (label == null)
		{
			label = OSDMeshUtils.CreateText(string.Empty, 9);
			((OSDElements)GameObject.Find("OSDCamera").GetComponent(typeof(OSDElements))).OSD_TextApplyFont(label);
		}
		marker.transform.position = new Vector3(0, score * 0.58f, 0);
		marker.active = true;
		label.guiText.text = name + ": " + score;
		label.go.active = true;
		enabled = true;
		Update();
	}

	public virtual void Hide()
	{
		if ((bool)marker) marker.active = false;
		if (label != null) label.go.active = false;
		enabled = false;
	}

	/// The label follows the marker on screen, in the HUD's 320x480 layout.
	public virtual void Update()
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(marker.transform.position);
		label.go.transform.position = OSDMeshUtils.FontCoord(new Vector3(screen.x * 320 / Screen.width, screen.y * 480 / Screen.height, 5));
	}
}

using UnityEngine;

///<description>
/// Holds all of the configuration for each brick in the towers. We can grab
/// any of these at runtime to determine any information about the overall structure.
///</description>
[System.Serializable]
public class BrickData
{
	public int id;
	/// <summary>
	/// This indexes the layer that holds the brick, alongside its row and edge within that layer.
	/// </summary>
	public int layerIndex;
	public int row;
	public int edge; 
	public int thickness;
	public int load;
	public GameObject obj;
	public GameObject objRender;
	public GameObject boostObj;
}

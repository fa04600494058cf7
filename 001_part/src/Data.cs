/*
 * Plain serializable records with no behaviour that describe a tower as an array of per-brick
 * entries (position, rotation and integer attributes) and an array of per-layer entries listing
 * brick IDs.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BrickCache
{
    public Vector3 position = new Vector3();
    public Quaternion rotation = new Quaternion();
    public int id;
    public int layerIndex;
    public int row;
    public int edge;
    public int thickness;
    public int load;
}

[System.Serializable]
public class LayerCache
{
    public int id;
    public int approxed;
    public bool hasCentreBrick;
            
    public int brickCount;
    public int[] bricksIDs;
}
    
[System.Serializable]
public class TowerCache
{
    public BrickCache[] brickCache;
    public LayerCache[] layerCache;

	public int height;
	public int layerBrickCount;
}

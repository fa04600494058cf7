using UnityEngine;

///<description>
/// Holds togetehr the configuration for the layer of a tower. Some of the values are calculated
/// after the tower is built and others are probably unused...
///</description>
[System.Serializable]
public class LayerData
{
	///These are set buring initial build
	public int id;
	public bool      usingApprox;
	public bool      superApprox;
	public bool      hasCentreBrick;
	/// <summary>
	/// The approximation fields link a layer to the chain of layers it is approximated with.
	/// </summary>
	public LayerData parentLayer;
	public int       superTop;
	
	public int       approxChildren; //how many layers doing approx with this one
	public int       approxTicks;    //indicate how far up the chain we've gone	
	public int       brickCount;
	public BrickData brickMaster;


	///calculated later
	public Vector3   boxMin;
	public Vector3   boxMax;
	public Vector3   boxCentre;

	public BrickData[] bricks;
	/// <summary>
	/// Slots track which brick positions in the layer are occupied.
	/// </summary>
	public bool[]      slots;
	
	/// <summary>
	/// Squared speeds from two frames are kept so a change in motion can be measured without a
	/// square root.
	/// </summary>
	public float        prevVelMagSqr;
	public float        curVelMagSqr;
	public float        defaultStaticFrict;
	public float        defaultDynamicFrict;
	
	public float        accel;
	public bool         collapse;
	public float        ad;
}

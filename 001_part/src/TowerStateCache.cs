/*
 * Keeps two full copies of the tower's state in towerMain and moves them between the live
 * TowerSetUp and a file. Awake sizes both slots from towerSetUp.bricksMax, so TowerSetUp must be
 * on the same object with bricksMax already set when Awake runs. StoreTowerStateID copies the live
 * bricks and layers into a slot, and RestoreTowerStateID pushes a slot back onto the live tower.
 * WriteTowerState and ReadTowerState move a slot to and from the file IOUtil has open, so a saved
 * tower reaches the scene only through a read followed by a restore.
 */
using UnityEngine;

/// <summary>
/// Snapshots of the tower on GameControlObj: slot 0 holds the tower at the start of a move and
/// slot 1 after it (or at the topple). A snapshot keeps every brick's pose and bookkeeping and
/// every layer's brick list, so a restore puts the tower back exactly.
/// </summary>
[System.Serializable]
public class TowerStateCache : MonoBehaviour
{
	/// <summary>
	/// Holds exactly two slots after Awake, so every id passed to the methods below must be 0 or 1.
	/// </summary>
	public TowerCache[] towerMain;
	public TowerSetUp towerSetUp;

	public virtual void Awake()
	{
		int i;
		int j;
		towerSetUp = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		towerMain = new TowerCache[2];
		for (i = 0; i < towerMain.Length; i++)
		{
			towerMain[i] = new TowerCache();
			// Both arrays get bricksMax entries, and Store and Restore index newBricks and layers
			// over the same range, so those live arrays must be at least that long.
			towerMain[i].brickCache = new BrickCache[towerSetUp.bricksMax];
			for (j = 0; j < towerSetUp.bricksMax; j++)
				towerMain[i].brickCache[j] = new BrickCache();
			towerMain[i].layerCache = new LayerCache[towerSetUp.bricksMax];
			for (j = 0; j < towerSetUp.bricksMax; j++)
			{
				towerMain[i].layerCache[j] = new LayerCache();
				towerMain[i].layerCache[j].id = j;
				// Three brick IDs per layer, matching the three bricks and slots that
				// RestoreTowerStateID rebuilds.
				towerMain[i].layerCache[j].bricksIDs = new int[3];
			}
		}
	}

	public virtual void StoreTowerStateID(int id)
	{
		TowerCache cache = towerMain[id];
		int i;
		int j;
		for (i = 0; i < cache.brickCache.Length; i++)
		{
			BrickData brick = towerSetUp.newBricks[i];
			BrickCache bc = cache.brickCache[i];
			bc.position = brick.obj.transform.position;
			bc.rotation = brick.obj.transform.rotation;
			bc.id = brick.id;
			bc.layerIndex = brick.layerIndex;
			bc.row = brick.row;
			bc.edge = brick.edge;
			bc.thickness = brick.thickness;
			bc.load = brick.load;
		}
		for (i = 0; i < cache.layerCache.Length; i++)
		{
			LayerData layer = towerSetUp.layers[i];
			LayerCache lc = cache.layerCache[i];
			lc.id = layer.id;
			lc.approxed = layer.usingApprox ? 1 : 0;
			lc.hasCentreBrick = layer.hasCentreBrick;
			lc.brickCount = layer.brickCount;
			for (j = 0; j < lc.bricksIDs.Length; j++)
				lc.bricksIDs[j] = j < layer.brickCount ? layer.bricks[j].id : -1;
		}
		cache.height = towerSetUp.height;
		// Reads the brick count of the top layer, so height must be a valid index into layers.
		cache.layerBrickCount = towerSetUp.layers[towerSetUp.height].brickCount;
	}

	/// <summary>
	/// Merged layers are taken apart first, because a brick parented to a master would move with
	/// it. Bricks get their poses back at rest; the layers get their brick lists and loads back.
	/// </summary>
	public virtual void RestoreTowerStateID(int id)
	{
		TowerCache cache = towerMain[id];
		int i;
		int j;
		for (i = towerSetUp.layers.Length - 1; i >= 0; i--)
			towerSetUp.DeApproximateLayer(i);
		for (i = 0; i < cache.brickCache.Length; i++)
		{
			BrickData brick = towerSetUp.newBricks[i];
			BrickCache bc = cache.brickCache[i];
			brick.obj.transform.position = bc.position;
			brick.obj.transform.rotation = bc.rotation;
			// The rigidbody pose is set and both velocities are zeroed alongside the transform, so
			// each brick sits still at its saved spot instead of carrying motion from before the
			// restore.
			brick.obj.rigidbody.position = bc.position;
			brick.obj.rigidbody.rotation = bc.rotation;
			brick.obj.rigidbody.velocity = Vector3.zero;
			brick.obj.rigidbody.angularVelocity = Vector3.zero;
			brick.layerIndex = bc.layerIndex;
			brick.row = bc.row;
			brick.edge = bc.edge;
			brick.thickness = bc.thickness;
			brick.load = bc.load;
		}
		for (i = 0; i < cache.layerCache.Length; i++)
		{
			LayerData layer = towerSetUp.layers[i];
			LayerCache lc = cache.layerCache[i];
			layer.brickCount = lc.brickCount;
			layer.hasCentreBrick = lc.hasCentreBrick;
			for (j = 0; j < 3; j++)
			{
				// Saved IDs are used directly as indices into newBricks, so a brick's id must
				// equal its index there.
				layer.bricks[j] = j < lc.brickCount ? towerSetUp.newBricks[lc.bricksIDs[j]] : null;
				layer.slots[j] = false;
			}
			for (j = 0; j < lc.brickCount; j++)
				layer.slots[layer.bricks[j].layerIndex] = true;
			// Motion tracking and the collapse flag are cleared so the restored tower starts at
			// rest.
			layer.prevVelMagSqr = 0;
			layer.curVelMagSqr = 0;
			layer.accel = 0;
			layer.ad = 0;
			layer.collapse = false;
		}
		towerSetUp.height = cache.height;
		towerSetUp.isUnstable = 0;
		// The bound is inclusive, so layers 0 through height are redrawn, the top one included.
		for (i = 0; i <= towerSetUp.height; i++)
			towerSetUp.Layer_VisualiseLoad(towerSetUp.layers[i]);
	}

	/// <summary>
	/// Writes slot id into the file IOUtil has open; ReadTowerState reads the same order.
	/// </summary>
	public virtual void WriteTowerState(int id)
	{
		TowerCache cache = towerMain[id];
		int i;
		int j;
		// The order is height, then the top-layer count, then 13 values per brick (seven floats
		// and six ints), then 7 ints per layer; ReadTowerState must match it exactly.
		IOUtil.IOU_WriteInt(cache.height);
		IOUtil.IOU_WriteInt(cache.layerBrickCount);
		for (i = 0; i < cache.brickCache.Length; i++)
		{
			BrickCache bc = cache.brickCache[i];
			IOUtil.IOU_WriteFloat(bc.position.x);
			IOUtil.IOU_WriteFloat(bc.position.y);
			IOUtil.IOU_WriteFloat(bc.position.z);
			IOUtil.IOU_WriteFloat(bc.rotation.x);
			IOUtil.IOU_WriteFloat(bc.rotation.y);
			IOUtil.IOU_WriteFloat(bc.rotation.z);
			IOUtil.IOU_WriteFloat(bc.rotation.w);
			IOUtil.IOU_WriteInt(bc.id);
			IOUtil.IOU_WriteInt(bc.layerIndex);
			IOUtil.IOU_WriteInt(bc.row);
			IOUtil.IOU_WriteInt(bc.edge);
			IOUtil.IOU_WriteInt(bc.thickness);
			IOUtil.IOU_WriteInt(bc.load);
		}
		for (i = 0; i < cache.layerCache.Length; i++)
		{
			LayerCache lc = cache.layerCache[i];
			IOUtil.IOU_WriteInt(lc.id);
			IOUtil.IOU_WriteInt(lc.approxed);
			IOUtil.IOU_WriteInt(lc.hasCentreBrick ? 1 : 0);
			IOUtil.IOU_WriteInt(lc.brickCount);
			for (j = 0; j < lc.bricksIDs.Length; j++)
				IOUtil.IOU_WriteInt(lc.bricksIDs[j]);
		}
	}

	public virtual void ReadTowerState(int id)
	{
		// Fills the slot only, and nothing in the scene changes until RestoreTowerStateID runs.
		// The file must have been written with the same bricksMax.
		TowerCache cache = towerMain[id];
		int i;
		int j;
		cache.height = IOUtil.IOU_ReadInt();
		cache.layerBrickCount = IOUtil.IOU_ReadInt();
		for (i = 0; i < cache.brickCache.Length; i++)
		{
			BrickCache bc = cache.brickCache[i];
			// C# evaluates arguments left to right, so the floats land in x, y, z order as they
			// were written.
			bc.position = new Vector3(IOUtil.IOU_ReadFloat(), IOUtil.IOU_ReadFloat(), IOUtil.IOU_ReadFloat());
			bc.rotation = new Quaternion(IOUtil.IOU_ReadFloat(), IOUtil.IOU_ReadFloat(), IOUtil.IOU_ReadFloat(), IOUtil.IOU_ReadFloat());
			bc.id = IOUtil.IOU_ReadInt();
			bc.layerIndex = IOUtil.IOU_ReadInt();
			bc.row = IOUtil.IOU_ReadInt();
			bc.edge = IOUtil.IOU_ReadInt();
			bc.thickness = IOUtil.IOU_ReadInt();
			bc.load = IOUtil.IOU_ReadInt();
		}
		for (i = 0; i < cache.layerCache.Length; i++)
		{
			LayerCache lc = cache.layerCache[i];
			lc.id = IOUtil.IOU_ReadInt();
			lc.approxed = IOUtil.IOU_ReadInt();
			lc.hasCentreBrick = IOUtil.IOU_ReadInt() != 0;
			lc.brickCount = IOUtil.IOU_ReadInt();
			for (j = 0; j < lc.bricksIDs.Length; j++)
				lc.bricksIDs[j] = IOUtil.IOU_ReadInt();
		}
	}
}

/*
 * Keeps one static record of the current move and saves it to, or loads it from, a file under the
 * persistent path. Init must run first, because it creates the record and finds the tower state
 * cache used by SetTopple, SaveMove and LoadMove. The setters advance the record's phase as a move
 * passes through extraction, transition and waiting for stability.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class MoveRecorder : MonoBehaviour
{
	public static TowerStateCache towerStateCache;

	public static TMoveData currentMove;

	public static void Init()
	{
		if (currentMove == null)
		{
			currentMove = new TMoveData();
		}
		towerStateCache = (TowerStateCache)GameObject.Find("GameControlObj").GetComponent(typeof(TowerStateCache));
	}

	public static void SetStarted()
	{
		currentMove.phase = (int)GamePhases.iEXTRACT;
	}

	public static void SetBrick(int brickID)
	{
		// IDs outside 0 to 53 are ignored, and the previous ID is kept.
		if (brickID >= 0 && brickID < 54)
		{
			currentMove.brickID = brickID;
		}
	}

	public static void SetExtracted(BrickData brick)
	{
		currentMove.phase = (int)GamePhases.iTRANSITION;
		currentMove.brickID = brick.id;
		currentMove.extractPosition = brick.obj.transform.position;
		currentMove.extractRotation = brick.obj.transform.rotation;
	}

	public static void SetReplaced()
	{
		currentMove.phase = (int)GamePhases.iWAITFORSTABLE;
	}

	public static void SetTopple(GamePhases phase)
	{
		// Unlike SetGamePhase, this overwrites any phase, including game over, and stores the
		// tower state in cache slot 1.
		currentMove.phase = (int)phase;
		towerStateCache.StoreTowerStateID(1);
	}

	public static void SetGamePhase(GamePhases phase)
	{
		// Once game over is recorded, later phase changes are ignored.
		if (currentMove.phase != (int)GamePhases.iGAMEOVER)
		{
			currentMove.phase = (int)phase;
		}
	}

	public static void SaveMove(string name)
	{
		// The file holds two ints, three position floats, four rotation floats, then tower states
		// 1 and 0. LoadMove reads them in the same order, so both methods must change together.
		IOUtil.IOU_OpenFile(ProfileManager.GetPersistentPath() + name, EIOUMode.IO_WRITE);
		IOUtil.IOU_WriteInt(currentMove.phase);
		IOUtil.IOU_WriteInt(currentMove.brickID);
		IOUtil.IOU_WriteFloat(currentMove.extractPosition.x);
		IOUtil.IOU_WriteFloat(currentMove.extractPosition.y);
		IOUtil.IOU_WriteFloat(currentMove.extractPosition.z);
		IOUtil.IOU_WriteFloat(currentMove.extractRotation.x);
		IOUtil.IOU_WriteFloat(currentMove.extractRotation.y);
		IOUtil.IOU_WriteFloat(currentMove.extractRotation.z);
		IOUtil.IOU_WriteFloat(currentMove.extractRotation.w);
		towerStateCache.WriteTowerState(1);
		towerStateCache.WriteTowerState(0);
		IOUtil.IOU_CloseFile();
	}

	public static void LoadMove(string name)
	{
		IOUtil.IOU_OpenFile(ProfileManager.GetPersistentPath() + name, EIOUMode.IO_READ);
		currentMove.phase = IOUtil.IOU_ReadInt();
		currentMove.brickID = IOUtil.IOU_ReadInt();
		currentMove.extractPosition.x = IOUtil.IOU_ReadFloat();
		currentMove.extractPosition.y = IOUtil.IOU_ReadFloat();
		currentMove.extractPosition.z = IOUtil.IOU_ReadFloat();
		currentMove.extractRotation.x = IOUtil.IOU_ReadFloat();
		currentMove.extractRotation.y = IOUtil.IOU_ReadFloat();
		currentMove.extractRotation.z = IOUtil.IOU_ReadFloat();
		currentMove.extractRotation.w = IOUtil.IOU_ReadFloat();
		towerStateCache.ReadTowerState(1);
		towerStateCache.ReadTowerState(0);
		IOUtil.IOU_CloseFile();
	}
}

/// <summary>
/// Phases of play are below 10 (GroundPlane only ends the game from those); MoveRecorder stores
/// 0 started, 1 extracted, 3 replaced and keeps 8 (game over) once set.
/// </summary>
public enum GamePhases
{
	iEXTRACT = 0,
	iTRANSITION = 1,
	iREPLACE = 2,
	iWAITFORSTABLE = 3,
	iMOVEOK = 4,
	iMESSAGE = 5,
	iTOPEXTRACTION = 6,
	iTOPTRANSFERED = 7,
	iGAMEOVER = 8,
	iREPLAYSHOULDTOPPLE = 9,
	iTOPPLE = 10,
	iCHECKGAMERESULT = 11,
	iDISPLAYGAMERESULT = 12,
	iPAUSED = 13,
	iCAMERAMODE = 14,
	iMOVEREPLAY = 15,
	iIDLE = 16,
	iINTRO = 17
}

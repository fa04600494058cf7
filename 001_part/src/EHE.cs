/// <summary>
/// HUD atlas elements; each value is the element's index in OSDElements.eles.
/// </summary>
public enum EHE
{
	eHeight = 0,
	eClockClassic = 1,
	eComboScoreBar = 2,
	eBrickBottom = 3,
	eBrickMid = 4,
	eBrickTop = 5,
	ePig = 6,
	eGyroOff = 7,
	eTakePicture = 9,
	e3 = 29,
	e8 = 34,
	eSettlingText = 36,
	eReplayText = 37
}

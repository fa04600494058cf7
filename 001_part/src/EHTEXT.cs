/// <summary>
/// Three praise words; eEleCount is 3, the count of them.
/// </summary>
public enum EHTEXT
{
	eGreat,
	eOutstanding,
	eAwesome,
	eEleCount
}

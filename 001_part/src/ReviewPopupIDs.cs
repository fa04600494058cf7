public enum ReviewPopupIDs
{
	NONE
}

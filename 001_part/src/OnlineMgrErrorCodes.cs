// Result codes of the online manager; the numbers travel in the game server's replies.
public enum OnlineMgrErrorCodes
{
	None = 0,
	ServerError = 1,
	AccountAlreadyExists = 2,
	AccountDoesNotExist = 3,
	UsernameAlreadyUsed = 4,
	EmailAddressAlreadyUsed = 5,
	InvalidPassword = 6,
	AppVersionOutdated = 7,
	ServerDownForMaintenance = 8,
	UserMaxNumberGamesReached = 9,
	RandomMatchNotFound = 10
}

/// <summary>
/// States the online manager steps through to post a turn or watch a finished game.
/// </summary>
public enum OnlineMgrState
{
	Offline,
	Process,
	CreateGame,
	WaitCreateGameCompleted,
	PostTowerData,
	WaitPostTowerDataCompleted,
	End,
	ResumeWatchGameOver,
	ResumeWatchGameOverDone,
	ResumeWatchGameOverDoneUpdating,
	CheckRandomOpponentAvailable
}

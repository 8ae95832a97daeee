/// <summary>
/// Four states, numbered in declared order from 0, WatingSwipe through ShowResult.
/// </summary>
public enum SpinState
{
	WatingSwipe,
	RequestedServerResult,
	ReceivedResult,
	ShowResult
}

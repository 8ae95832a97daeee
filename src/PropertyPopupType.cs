/// <summary>
/// Three values, numbered in order from 0: Store 0, ProfileScene 1, ProfilePopup 2.
/// </summary>
public enum PropertyPopupType
{
	Store,
	ProfileScene,
	ProfilePopup
}

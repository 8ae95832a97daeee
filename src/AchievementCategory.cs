/// <summary>
/// Declares no members, so no value has a name; the default is 0.
/// </summary>
public enum AchievementCategory
{
}

/// <summary>
/// Emoticon id sent to the server and used as the sprite number (emo1, emo2, ...); None is never
/// listed.
/// </summary>
public enum Emoticon
{
	None = 0,
	ThumbsUp,
	Begging,
	Sleepy,
	Love,
	Hi
}

using System.Collections.Generic;

public class FaceBookMyFriend {
	/// <summary>
	/// Both lists start empty rather than null and hold raw MiniJSON entries.
	/// </summary>
	public List<object> mFriends = new List<object> ();
	public List<object> mGameFriends = new List<object> ();
}

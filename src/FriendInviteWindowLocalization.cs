/*
 * Fills the friend-invite window's five labels with strings from the SCENES table of
 * StringDataManager, once, when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;


public class FriendInviteWindowLocalization : MonoBehaviour
{
    public Text TaglineText;
    public Text DescriptionText;
    public Text ReferralText;
    public Text InvitedFriendsText;
    public Text InfoText;

    /// <summary>
    /// Each Text field must be assigned before Start runs; an unassigned one throws partway through
    /// and leaves later labels unset.
    /// </summary>
    void SetupString()
    {
        TaglineText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_TAGLINE");
        DescriptionText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_DESCRIPTION");
        ReferralText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_REFERRAL");
        InvitedFriendsText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_INVITEDFRIENDS");
        InfoText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_INFO");
    }

    void Start ()
    {
        SetupString();
    }
	
	void Update ()
    {
	    
	}
}

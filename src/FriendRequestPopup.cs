/*
 * Shows another player's profile for a pending friend request and sends the accept or reject
 * answer to the server. Show adds HandleOnGetPlayerData to the shared ServerManager event and asks
 * for that player's data. The popup appears only when a reply with the matching ID arrives, or at
 * once when the ID is not positive. Once shown, an optional countdown coroutine closes it, and the
 * photo is downloaded from the image URL. Hide removes the handler, and both answer buttons lower
 * the pending request count before hiding.
 */
using System.Collections;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///Frined Request Popup
/// 친구 요청 팝업 스크립트
/// </summary>
public class FriendRequestPopup : Popup
{
	//15초
	const int COUNTDOWN = 15;
	
    //유저 프로필 데이터
	UserProfileData data;

	//프로필 이미지
	public RawImage Photo;
	//유저 닉네임
	public Text Nickname;
	//가입일
	public Text JoinDate;
	//승리수 (승률)
	public Text WinCount;
	//토너먼트 우승수
	public Text TournamentWinCount;
	//최고 잭팟 금액
	public Text HighestJackpot;
	//레벨표시
	public Text PlayerLevel;
	//친구수
	public Text FriendCnt;
	//레벨 스프라이트
	public Image PlayerLevelImage;
	//가진 금액
	public Text InHandMoney;
	//친구 100명에 도달 했는지 체크하기위한 스트링
	public Text MaxInviteInfo;

	/// <summary>
	/// Holds the remaining seconds, the request date from SetRequestDate, or nothing when no
	/// countdown is asked for.
	/// </summary>
	public Text CountdownText;
	
	/// <summary>
	/// ID of the requesting player; it filters server replies and is sent as USER_ID with the
	/// answer.
	/// </summary>
	int _playerID;
	//15초 카운트 다운을 요청
	bool _requireCountdown;
	
	/// <summary>
	/// Static labels, refilled from the localized string table on every Show.
	/// </summary>
	public Text TitleText;
	public Text DescriptionText;
	public Text PlayerSinceText;
	public Text FriendsText;
	public Text WinText;
	public Text JackpotText;
	public Text TournamentWonText;
	public Text AcceptText;
	public Text RejectText;

	void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "FRIENDREQUEST_TITLE");
		DescriptionText.text = StringDataManager.GetString("POPUPS", "FRIENDREQUEST_DESCRIPTION");
		PlayerSinceText.text = StringDataManager.GetString("OTHER", "PLAYER_SINCE");
		FriendsText.text = StringDataManager.GetString("OTHER", "FRIENDS");
		WinText.text = StringDataManager.GetString("OTHER", "WINNING");
		JackpotText.text = StringDataManager.GetString("OTHER", "HIGHEST_JACKPOT");
		TournamentWonText.text = StringDataManager.GetString("OTHER", "TOURNAMENT_WON");
		AcceptText.text = StringDataManager.GetString("OTHER", "ACCEPT");
		RejectText.text = StringDataManager.GetString("OTHER", "REJECT");

        // Cleared on every show so a 100-friend warning left from an earlier player does not carry
        // over.
        MaxInviteInfo.text = string.Empty;
	}

	public override void Show()
	{
		// With no ID nothing is fetched, and the popup opens at once with only the localized
		// labels.
		Show(0, false);
	}

	public void Show(int playerID)
	{
		Show(playerID, false);
	}

	public void Show(int playerID, bool countdown)
	{
        SetupString();

        // The handler is added on every show and removed in Hide; the event is shared, so replies
        // meant for other listeners also reach it and are filtered by ID.
        ServerManager.Instance.OnGetPlayerData += HandleOnGetPlayerData;
		_playerID = playerID;
		_requireCountdown = countdown;

		// A positive ID delays display until HandleOnGetPlayerData gets the matching reply;
		// otherwise the popup appears immediately.
		if(_playerID > 0)
		  ServerManager.Instance.GetPlayerData (_playerID);
		else
		{
			base.Show();
			if(_requireCountdown)
				StartCoroutine(CountdownClose());
			else
				CountdownText.text = string.Empty;
		}
	}

	public void SetRequestDate(string RequestDate)
	{
		// Expects at least 16 characters laid out as date, one separator, then hour:minute, so
		// "1900-01-01 00:00:00" shows as "1900-01-01 00:00"; shorter input throws. A running
		// countdown overwrites this text on its next tick.
		CountdownText.text = StringDataManager.GetString("OTHER", "REQUEST_DATE") + RequestDate.Substring(0, 10) + " " + RequestDate.Substring(11, 5);
	}

	//GetPlayerData의 응답을 받아온다.
	void HandleOnGetPlayerData(string JsonData)
	{
		UserProfileData OtherPlayerData = JsonConvert.DeserializeObject<UserProfileData> (JsonData);

		// Replies requested by others, such as friend list rows, carry other IDs and are ignored
		// here.
		if(OtherPlayerData.PlayerID == _playerID)
		{
			data = OtherPlayerData;

			Nickname.text = data.Nickname;
			InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(data.InHandMoney);
			
			// Only the first 10 characters, the date part, are shown. Below, the win rate is wins
			// over matches played: 3 wins in 8 matches shows "3 (37.50%)", and zero matches shows
			// "0 (0%)" so there is no division by zero.
			if(string.IsNullOrEmpty(data.RegistrationTime))
				JoinDate.text = string.Empty;
			else
				JoinDate.text = data.RegistrationTime.Substring(0, 10);

			//승수와 승률 표시
			if(data.TotalMatchPlayed > 0)
				WinCount.text = string.Format("{0:N0} ({1:N2}%)", data.WinCount, ((float)data.WinCount / (float)data.TotalMatchPlayed) * 100f);
			else
				WinCount.text = string.Format("0 (0%)");

			FriendCnt.text = data.TotalFriend.ToString();
			// The warning appears at 100 or more friends and stays until SetupString clears it on
			// the next show.
			if(data.TotalFriend >= 100)
				MaxInviteInfo.text = StringDataManager.GetString("POPUPS", "INVITE_FRIEND_MAX_OVER");
			
			TournamentWinCount.text = string.Format("{0:N0}", data.TournamentWinCount);
			HighestJackpot.text = string.Format("{0:N0}", data.HighestJackpot);

			//레벨표시
			int lv = CapsaUtilities.GetLevel(data.PlayerEXP);
			PlayerLevel.text = string.Format("Lv.{0}", lv);
			PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(lv)));
			
			// Shown only now, so every field is already filled when the popup appears.
			base.Show();
			if(_requireCountdown)
				StartCoroutine(CountdownClose());
			else
				CountdownText.text = string.Empty;

			// Started after data is set because the coroutine builds the URL from data.PlayerID
			// and picks the fallback from data.Gender.
			StartCoroutine(GetProfilePicture());
		}
	}

	//친구의 프로필 사진을 비동기로 가져온다.
	public IEnumerator GetProfilePicture()
	{
		string photoURL = ServerManager.Instance.ImageURL + data.PlayerID.ToString() + ".jpg";
		WWW WebServer = new WWW (photoURL);

		yield return WebServer;

		if(string.IsNullOrEmpty(WebServer.error))
		{
			// Each read of WWW.texture makes a new texture, so it is read once and destroyed after use.
			Texture2D download = WebServer.texture;
			if(download != null)
			{
				// The image is re-encoded as JPEG at quality 100 into a new 1x1 texture, which
				// LoadImage resizes to fit.
				Texture2D PlayerPhoto = new Texture2D (1,1,TextureFormat.ARGB32,false);
				PlayerPhoto.LoadImage (download.EncodeToJPG(100));
				Destroy (download);
				Photo.texture = PlayerPhoto;
			}
			else
			{
				// No error but no texture falls back to the gender default, the same as a failed
				// request.
				if(data.Gender == GenderType.Male)
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
				else
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
			}
		}
		else
		{
			if(data.Gender == GenderType.Male)
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
			else
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
		}
		// Reached on every path, once the photo or fallback has been chosen.
		WebServer.Dispose ();
	}

	IEnumerator CountdownClose()
	{
		int timeLeft = COUNTDOWN;

		// Counts from 15 down to 0 inclusive, one second per step, then hides the popup.
		while( timeLeft >= 0 )
		{
			// The localized TIME_LEFT string is a format with the seconds as {0}.
			CountdownText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "TIME_LEFT"), timeLeft);
			yield return new WaitForSeconds(1f);
			timeLeft--;
		}

		Hide();
	}


	public override void Hide()
	{
		// Unsubscribing keeps a hidden popup from reacting to later player data replies.
		ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
		base.Hide();
	}
	
	public void CloseButton_Click()
	{
		SoundManager.instance.PlayButtonSound();
		// Closing sends no answer and leaves the pending request count unchanged.
		Hide ();
	}

	//수락 버튼
	public void Accept_Click()
	{
		SoundManager.instance.PlayButtonSound();
		ISFSObject param = new SFSObject();
		// IS_APPROVED is true here and false in Reject_Click; both name the requester by
		// _playerID.
		param.PutInt(ServerConstant.USER_ID, _playerID);
		param.PutBool (ServerConstant.IS_APPROVED, true);
		
		ServerManager.Instance.MServer.Send (new ExtensionRequest(ServerConstant.RESULT_FRIEND_REQUEST, param));
	
		// The pending count is lowered locally right after sending, without waiting for a server
		// reply.
		ServerManager.Instance.FriendRequest--;
		// Only when the current scene's exact type is FriendsScene is its request tab reopened.
		if(SceneManager.CurrentScene.GetType() == typeof(FriendsScene))
		{
			FriendsScene friendScene = SceneManager.CurrentScene as FriendsScene;
			friendScene.OpenFriendRequestTab(false);
		}
		Hide();
	}

	//거부 버튼
	public void Reject_Click()
	{
		SoundManager.instance.PlayButtonSound();
		ISFSObject param = new SFSObject();
		param.PutInt(ServerConstant.USER_ID, _playerID);
		param.PutBool (ServerConstant.IS_APPROVED, false);
		
		ServerManager.Instance.MServer.Send (new ExtensionRequest(ServerConstant.RESULT_FRIEND_REQUEST, param));

        ServerManager.Instance.FriendRequest--;
        if (SceneManager.CurrentScene.GetType() == typeof(FriendsScene))
        {
            FriendsScene friendScene = SceneManager.CurrentScene as FriendsScene;
            friendScene.OpenFriendRequestTab(false);
        }
		Hide();
	}
}

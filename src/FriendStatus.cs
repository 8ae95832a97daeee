/*
 * Fills one row of the friend list or friend request list, and loads its data only once the row
 * scrolls into view. SetData or SetupForRequest first binds the row to a player and a
 * FriendsScene. Update then tests the row's rectangle against that scene's visible area each frame
 * until it is seen, and then starts the photo download and asks the server for the player's data.
 * The scene's loadedFriendStatusCount goes up when loading starts and down once when the reply
 * arrives or the row is disabled, with _nowProcess preventing a second decrement. A click opens
 * the request popup or the profile popup.
 */
using System.Collections;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 친구 리스트의 아이템 하나 하나에 부착 되는 스크립트
/// 동적으로 로딩 되서 처리 해주어야 함
/// </summary>
public class FriendStatus : MonoBehaviour
{
	//닉네임 텍스트
	[SerializeField]
	Text _nickname;
	//프로필 이미지
	[SerializeField]
	RawImage _profileImage;
	//보유 금액
	[SerializeField]
	Text _inHandMoney;
	//레벨 별 EXP를 표시
	[SerializeField]
	Slider _EXP;
	//현재 Leveㅣ
	[SerializeField]
	Text _level;
	//레벨 스프라이트
	[SerializeField]
	Image _levelImage;
	//접속 상황 이미지
	[SerializeField]
	Image _onlineStatusIndicator;
	//정보 텍스트
	[SerializeField]
	Text _infoText;

	int _playerID;
	GenderType _gender;
	/// <summary>
	/// True only after a server profile has filled the row; both setup methods reset it.
	/// </summary>
	bool _isDataLoaded;
	/// <summary>
	/// _isRequest picks the popup opened on click, and _isFriendRequest picks which list Update
	/// checks; both setup methods set them together.
	/// </summary>
	bool _isRequest;

	FriendsScene _friendsScene;

	bool _isFriendRequest;
	//화면에 보이는지 체크
	bool _isVisible;

	/// <summary>
	/// True from the start of a load in Update until its reply or OnDisable, so the count is
	/// lowered only once per load.
	/// </summary>
	bool _nowProcess = false;

	/// <summary>
	/// Passed to the request popup if SetupForRequest never ran; it has the layout SetRequestDate
	/// expects.
	/// </summary>
	string _requestDate = "1900-01-01 00:00:00";

	void Start()
	{
		// Every row subscribes to the shared event, so each reply reaches all rows and is filtered
		// by ID.
		ServerManager.Instance.OnGetPlayerData += HandleOnGetPlayerData;
	}

	void Update()
	{
		//화면에 보이지 않으면 로딩 하지 않는다.
		if(_isVisible == true || _friendsScene == null)
			return;
		
		// Reached only until the row is first seen, and only after a setup method has given it a
		// scene.
		RectTransform rect = GetComponent<RectTransform>();
		
		Vector2 screenPos = rect.position; 
		Vector2 size = rect.sizeDelta;
		
		Rect objectRect = new Rect();
		// The rectangle runs from the position to the right by the width and half the height up
		// and down; position (100, 300) with size (200, 80) gives x 100 to 300 and y 260 to 340.
		objectRect.min = new Vector2(screenPos.x, screenPos.y - size.y * 0.5f); 
		objectRect.max = new Vector2(screenPos.x + size.x, screenPos.y + size.y * 0.5f);

		if((_isFriendRequest == false && _friendsScene.IsVisibleFriendListObject(objectRect) == true) ||
		   (_isFriendRequest == true && _friendsScene.IsVisibleFriendRequestListObject(objectRect) == true))
		{
			_isVisible = true;
			_nowProcess = true;
			// The count goes back down when the reply arrives or the row is disabled.
			_friendsScene.loadedFriendStatusCount++;

			StartCoroutine (DownloadProfileImage());
			ServerManager.Instance.GetPlayerData (_playerID);
		}
	}

	void OnDisable()
	{
		// A row that is disabled or destroyed while still loading gives back its count once; its
		// reply, if it still comes, does not count again.
		if(_nowProcess == true)
		{
			_friendsScene.loadedFriendStatusCount--;
			_nowProcess = false;
		}
	}

	void OnDestroy()
	{
		if(_nowProcess == true)
		{
			// OnDisable has already cleared _nowProcess, so a row disabled before it is destroyed
			// does not decrement twice.
			_friendsScene.loadedFriendStatusCount--;
		}
	}

    public void On_Click()
    {
        SoundManager.instance.PlayButtonSound();
        //친구요청이면 요청수락 팝업을 표시하고
        if (_isRequest == true)
        {
            // The stored request date is passed on so the popup shows it.
            FriendRequestPopup popup = PopupManager.ShowFriendRequestPopup(_playerID) as FriendRequestPopup;
            if (popup != null)
                popup.SetRequestDate(_requestDate);

        }
        else //친구면 사용자 정보 팝업을 보여준다.
        {
            if (_playerID != 0)
                PopupManager.ShowPlayerProfilePopup(_playerID, _profileImage.texture);
        }
    }

    //GetPlayerData의 응답을 받아온다.
	void HandleOnGetPlayerData(string JsonData)
	{
		// Unity's overloaded null check is true for a destroyed component; such a row drops its
		// handler when the next reply arrives instead of using its fields.
		if(this != null)
		{
			if(gameObject != null)
			{
				UserProfileData data = JsonConvert.DeserializeObject<UserProfileData> (JsonData);
				if(data.PlayerID == _playerID)
				{
					// A reply that arrives after OnDisable has given the count back does not lower
					// it again.
					if(_nowProcess == true)
						_friendsScene.loadedFriendStatusCount--;
					_nowProcess = false;
					SetData(data);
				}
			}
			else
				ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
			
		}
		else
			ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
	}

	public void SetData(FriendStatusData data, FriendsScene friendsScene)
	{
		_isFriendRequest = false;
		_friendsScene = friendsScene;
		_isVisible = false;

		_playerID = data.PlayerID;
		_nickname.text = data.nickname;

		// Friend rows show the indicator: green with room or lobby text when online, grey with no
		// text when offline.
		_onlineStatusIndicator.gameObject.SetActive (true);
		if(data.isOnline == true)
		{
			_onlineStatusIndicator.sprite = Resources.Load <Sprite>("Images/led_green");
			_infoText.text = data.isInGame == true ? StringDataManager.GetString("OTHER", "IN_ROOM") : StringDataManager.GetString("OTHER", "IN_LOBBY");
		}
		else 
		{
			_onlineStatusIndicator.sprite = Resources.Load <Sprite>("Images/led_grey");
			_infoText.text = string.Empty;
		}

		_isDataLoaded = false;
		_isRequest = false;
	}
	
	public void SetupForRequest(int playerID, string requestDate, FriendsScene friendsScene)
	{
		_isFriendRequest = true;
		_friendsScene = friendsScene;
		_isVisible = false;
		
		_playerID = playerID;
		_nickname.text = nickname;
		
		_onlineStatusIndicator.gameObject.SetActive (false);
		
		// Puts the date part (first 10 characters) and the hour:minute part (5 characters from
		// index 11) on two lines; shorter input throws.
		_infoText.text = requestDate.Substring(0, 10) + "\n" + requestDate.Substring(11, 5);
		_isDataLoaded = false;
		_isRequest = true;
		_requestDate = requestDate;
	}

	void SetData(UserProfileData data)
	{
		_nickname.text = data.Nickname;
		_inHandMoney.text = CapsaUtilities.ConvertDisplayNumber(data.InHandMoney);
		_gender = data.Gender;
		
		int level = CapsaUtilities.GetLevel(data.PlayerEXP);
		_level.text = string.Format("Lv.{0}", level);
		_levelImage.sprite = Resources.Load <Sprite>("Images/lv" + CapsaUtilities.GetLevelTextureID(level));

		_isDataLoaded = true;
	}

	IEnumerator DownloadProfileImage()
	{
		// Waits 0.05 s before sending the request.
		yield return new WaitForSeconds(.05f);
		ServerManager serverManager = ServerManager.Instance;
		string photoURL = serverManager.ImageURL + playerID + ".jpg";	
		WWW WebServer = new WWW (photoURL);
		
		yield return WebServer;
		
		if(string.IsNullOrEmpty(WebServer.error) == true && WebServer.texture != null)
		{
			Texture2D profileImage = new Texture2D (1,1, TextureFormat.ARGB32,false);
			profileImage.LoadImage (WebServer.texture.EncodeToJPG(100));
			_profileImage.texture = profileImage;
		}
	}

	public int playerID
	{
		get
		{
			return _playerID;
		}
	}

	public string nickname
	{
		get
		{
			return _nickname.text;
		}
	}
	
	public GenderType gender
	{
		get
		{
			return _gender;
		}
	}

	public bool isDataLoaded
	{
		get
		{
			return _isDataLoaded;
		}
	}
}

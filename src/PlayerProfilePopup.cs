using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another player's profile, with the same figures and property pages ProfileScene shows for one's
/// own, and what one can do to that player: ask to be friends, send coins or a gift, report and
/// block.
/// </summary>
public class PlayerProfilePopup : Popup
{
	/// <summary>
	/// OnGetPlayerData replies by player id, so reopening a profile needs no new request. FriendHUD
	/// clears it whenever it refreshes the player list.
	/// </summary>
	public static Dictionary<int, string> g_proFileJson = new Dictionary<int, string>();

	public RawImage Photo;
	public Text Nickname;
	public Text PersonalMessage;
	public Text InHandMoney;
	public Text WinCount;
	public Text TournamentWinCount;
	public Text TotalFriend;
	public Text JoinDate;
	public Text LastLogin;
	public Text PlayerLevel;
	public Image PlayerLevelImage;
	public Slider PlayerEXP;

	//property
	public RectTransform PropertyPanel;
	public int PropertyGridCount;
	public List<ProfilePropertyContainer> PropertyGrid;
	public ProfilePropertyContainer FirstPropertyGrid;
	public Image[] PageIndicator;

	public GameObject AddFriendButton;
	public GameObject BlockButton;

	int _playerID;

	public void Show(int playerID, Texture photo)
	{
		base.Show();
		_playerID = playerID;
		Photo.texture = photo;
		AddFriendButton.SetActive(false);
		BlockButton.SetActive(!ServerManager.Instance.BlockedChatID.Contains(playerID));
		ClearPropertyPanel();

		ServerManager.Instance.OnGetPlayerProperty += InitializeProperty;
		ServerManager.Instance.GetPlayerPropertyData(playerID);

		string json;
		if (g_proFileJson.TryGetValue(playerID, out json))
		{
			SetData(JsonConvert.DeserializeObject<UserProfileData>(json));
		}
		else
		{
			ServerManager.Instance.OnGetPlayerData += HandleOnGetPlayerData;
			ServerManager.Instance.GetPlayerData(playerID);
		}
	}

	public override void Hide()
	{
		ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
		ServerManager.Instance.OnGetPlayerProperty -= InitializeProperty;
		ServerManager.Instance.OnBlockPlayer -= HandleOnBlockPlayer;
		base.Hide();
	}

	void HandleOnGetPlayerData(string jsonData)
	{
		UserProfileData data = JsonConvert.DeserializeObject<UserProfileData>(jsonData);
		// Every player data reply reaches every subscriber, so only the shown player's is used.
		if (data.PlayerID != _playerID)
			return;

		ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
		g_proFileJson[_playerID] = jsonData;
		SetData(data);
	}

	void SetData(UserProfileData data)
	{
		Nickname.text = data.Nickname;
		PersonalMessage.text = data.GetPersnalMessage();
		InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(data.InHandMoney);
		JoinDate.text = data.GetJoinDate();
		LastLogin.text = data.GetLastLogin();
		AddFriendButton.SetActive(data.IsFriend == 0);
		if (data.TotalMatchPlayed > 0)
			WinCount.text = string.Format("{0:N0} ({1:N2}%)", data.WinCount, (data.WinCount / (float)data.TotalMatchPlayed) * 100f);
		else
			WinCount.text = "0 (0%)";
		TournamentWinCount.text = string.Format("{0:N0}", data.TournamentWinCount);
		TotalFriend.text = string.Format("{0:N0}", data.TotalFriend);

		int level = CapsaUtilities.GetLevel(data.PlayerEXP);
		PlayerLevel.text = string.Format("Lv.{0}", level);
		if (level < 50)
			PlayerEXP.value = (float)(data.PlayerEXP - CapsaUtilities.ExpTable[level - 1]) / (float)(CapsaUtilities.ExpTable[level] - CapsaUtilities.ExpTable[level - 1]);
		else
			PlayerEXP.value = 1f;
		PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level)));
	}

	/// <summary>
	/// Pages as in ProfileScene.InitializeProperty: FirstPropertyGrid is page 0 with 8 items, later
	/// pages hold 9.
	/// </summary>
	void InitializeProperty(string jsonData)
	{
		ServerManager.Instance.OnGetPlayerProperty -= InitializeProperty;

		JObject jo = JObject.Parse(jsonData);
		int count = (int)jo["Total"];
		ClearPropertyPanel();
		if (count <= 0)
			return;

		int perGrid = 9;
		PropertyGridCount = Mathf.CeilToInt((float)(count + 1) / (float)perGrid);
		for (int i = 1; i < PropertyGridCount; i++)
		{
			GameObject propertyGrid = (GameObject)Instantiate(Resources.Load("Prefabs/ProfilePropertyContainer"));
			propertyGrid.transform.SetParent(PropertyPanel);
			propertyGrid.transform.localScale = new Vector3(1, 1, 1);
			PropertyGrid.Add(propertyGrid.GetComponent<ProfilePropertyContainer>());
		}

		JArray ja = (JArray)jo["Data"];
		for (int i = 0; i < count; i++)
		{
			PropertyGrid[(i + 1) / perGrid].AddNewProperty((int)ja[i]["PropertyID"], (int)ja[i]["Quantity"]);
		}

		for (int i = 0; i < PageIndicator.Length; i++)
		{
			PageIndicator[i].gameObject.SetActive(i < PropertyGridCount);
		}
		ResetPageIndicator(0);
	}

	/// <summary>
	/// Sends ADD_FRIEND_REQUEST; the server pushes the request to the player.
	/// </summary>
	public void AddFriend_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (IsGuest())
			return;
		SFSObject obj = new SFSObject();
		obj.PutInt(ServerConstant.USER_ID, _playerID);
		ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.ADD_FRIEND_REQUEST, obj));
		AddFriendButton.SetActive(false);
	}

	public void TransferCoins_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (!IsGuest())
			PopupManager.ShowTransferCoinPopup(_playerID, Nickname.text, ServerManager.Instance.PlayerData.InHandMoney);
	}

	public void SendGift_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (!IsGuest())
			PopupManager.ShowSendGiftPopup(_playerID, Nickname.text);
	}

	/// <summary>
	/// ReportPlayerPopup keeps in ReportTimer when its one-minute wait ends; until then no report
	/// opens.
	/// </summary>
	public void Report_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (!PlayerPrefs.HasKey("ReportTimer") || DateTime.UtcNow.Ticks >= long.Parse(PlayerPrefs.GetString("ReportTimer")))
			PopupManager.ShowReportPlayerPopup(_playerID, Nickname.text);
	}

	public void Block_Click()
	{
		SoundManager.instance.PlayButtonSound();
		ServerManager.Instance.OnBlockPlayer += HandleOnBlockPlayer;
		ServerManager.Instance.BlockPlayer(_playerID);
	}

	void HandleOnBlockPlayer(string jsonData)
	{
		ServerManager.Instance.OnBlockPlayer -= HandleOnBlockPlayer;
		if ((bool)JObject.Parse(jsonData)["IsSucess"])
		{
			PopupManager.ShowFadeMessagePopup(string.Format(StringDataManager.GetString("NOTIFICATION", "PLAYER_BLOCKED"), Nickname.text), new Color(124f / 255f, 239f / 255f, 1f));
			BlockButton.SetActive(false);
		}
	}

	/// <summary>
	/// Guests are asked to sign in, as in ProfileScene.
	/// </summary>
	bool IsGuest()
	{
		if (ServerManager.Instance.PlayerData.LoginType != "Guest")
			return false;
		PopupManager.ShowPopup("RestrictPopup");
		return true;
	}

	public void ResetPageIndicator(int index)
	{
		for (int i = 0; i < PageIndicator.Length; i++)
		{
			PageIndicator[i].color = new Color32(255, 255, 255, 100);
		}
		PageIndicator[index].color = new Color32(255, 255, 255, 255);
	}

	/// <summary>
	/// Destroys the extra pages and empties FirstPropertyGrid, leaving one page.
	/// </summary>
	void ClearPropertyPanel()
	{
		for (int i = PropertyPanel.childCount - 1; i >= 0; i--)
		{
			if (PropertyPanel.GetChild(i) != FirstPropertyGrid.transform)
				Destroy(PropertyPanel.GetChild(i).gameObject);
		}
		FirstPropertyGrid.Clear();
		PropertyGrid = new List<ProfilePropertyContainer>();
		PropertyGrid.Add(FirstPropertyGrid);
		PropertyGridCount = 1;

		for (int i = 0; i < PageIndicator.Length; i++)
		{
			PageIndicator[i].gameObject.SetActive(false);
		}
	}
}

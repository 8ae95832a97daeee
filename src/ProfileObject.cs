/*
 * Fills a profile widget from the cached player data in Start: nickname, formatted money, photo,
 * level text, progress bar and level badge. It then subscribes to the server's user-data event.
 * Each event deserializes the JSON into ServerManager's PlayerData, which also updates the shared
 * cache, and then redraws the same fields. When no player photo is cached, the photo falls back to
 * a default chosen by gender.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ProfileObject : MonoBehaviour {

	public Text Nickname;
	public Text InHandMoney;
	public RawImage Photo;
	public Slider PlayerEXP;
	public Text PlayerLevel;
	public Image PlayerLevelImage;

	// Use this for initialization
	void Start () {

		if(ServerManager.Instance.PlayerData != null)
		{
			UserProfileData playerData = ServerManager.Instance.PlayerData;
			
			if(Nickname != null)
			{
				Nickname.text = playerData.Nickname;
			}
			
			if(InHandMoney != null)
			{
				InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(playerData.InHandMoney);
			}

			if(ServerManager.Instance.PlayerPhoto != null)
			{
				Photo.texture = ServerManager.Instance.PlayerPhoto;
			}
			else
			{
				if(playerData.Gender == GenderType.Male)
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
				}
				else
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
				}
			}
			
			int level = CapsaUtilities.GetLevel(playerData.PlayerEXP);
			PlayerLevel.text = string.Format("Lv.{0}",level);
			
			// The bar shows progress inside the current level. With ExpTable[level-1] = 100,
			// ExpTable[level] = 300 and 250 EXP, the value is 150 / 200 = 0.75. Level 50 and above
			// shows a full bar.
			if(level < 50)
			{
				PlayerEXP.value = (float)(playerData.PlayerEXP - CapsaUtilities.ExpTable[level-1]) / (float)(CapsaUtilities.ExpTable[level] - CapsaUtilities.ExpTable[level-1]);
			}
			else
			{
				PlayerEXP.value = 1.0F;
			}
			
			// Needs a sprite named lv followed by the level's texture ID under Resources/Images.
			PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}",CapsaUtilities.GetLevelTextureID(level)));
		}
		else
		{
			Nickname.text = string.Empty;
			InHandMoney.text = string.Empty;
		}
		
		// The handler stays subscribed after this object is destroyed, since OnDestroy is empty.
		// HandleOnGetUserData removes itself on the first event after destruction.
		ServerManager.Instance.OnGetUserData += HandleOnGetUserData;
	}
	
	void HandleOnGetUserData (string JsonData) {
		// Unity's overloaded equality makes a destroyed component compare equal to null, which is
		// how a stale subscription is detected and dropped below.
		if(this != null)
		{
			if(this.gameObject != null)
			{
				// PlayerData is written before it is read back, so other readers of ServerManager
				// see the fresh values too.
				ServerManager.Instance.PlayerData = JsonConvert.DeserializeObject<UserProfileData>(JsonData);
				
				UserProfileData playerData = ServerManager.Instance.PlayerData;
				
				if(Nickname != null)
				{
					Nickname.text = playerData.Nickname;
				}
				
				if(InHandMoney != null)
				{
					InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(playerData.InHandMoney);
				}
				
				if(ServerManager.Instance.PlayerPhoto != null)
				{
					if( Photo != null )
					{
						Photo.texture = ServerManager.Instance.PlayerPhoto;
					}
				}
				else
				{
					if(playerData.Gender == GenderType.Male)
					{
						Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
					}
					else
					{
						Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
					}
				}
				
				int level = CapsaUtilities.GetLevel(playerData.PlayerEXP);
				PlayerLevel.text = string.Format("Lv.{0}",level);
				
				if(level < 50)
				{
					PlayerEXP.value = (float)(playerData.PlayerEXP - CapsaUtilities.ExpTable[level-1]) / (float)(CapsaUtilities.ExpTable[level] - CapsaUtilities.ExpTable[level-1]);
				}
				else
				{
					PlayerEXP.value = 1.0F;
				}
				
				PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}",CapsaUtilities.GetLevelTextureID(level)));

				// The exact type comparison matches MainMenuScene only, not its subclasses, and
				// only that scene rechecks guest status after the refresh.
				if(SceneManager.CurrentScene.GetType() == typeof(MainMenuScene)){
					(SceneManager.CurrentScene as MainMenuScene).CheckGuestStatus();
				}

			}
			else
			{
				ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;
			}
		}
		else
		{
			ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;
		}
	}
	
	public void OnClick()
	{
		SoundManager.instance.PlayButtonSound();
		SceneManager.LoadScene ("ProfileScene");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnDestroy()
	{
	}
}

/*
 * Drives one seat at the card table: Activate fills it from a player's data, Deactivate turns it
 * back into an empty seat with an invite button, and Renew clears the per-round hand state. Awake
 * calls Renew, which creates the hand lists. Activate shows a gender default picture and starts a
 * photo download coroutine, which Deactivate stops along with any other coroutine on this
 * component. The hand-count badge and the emoticon and special-hand popups are timed with DOTween
 * sequences whose callbacks hide objects or clear flags when they end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerObject : MonoBehaviour
{
	public int PlayerID, PlayerNumber, Gender;
	public bool IsEmpty, IsWaiting;
	public Text NameLabel, LevelLabel, CoinLabel, HandLabel;
	public Image LevelBG, Decoration;
	public GameObject Hand, Table, PassObject;
	public GameObject SuperAdmin;
	public Text PassText;
	public Image HandLabelBG;
	public GameObject MissionAchievedObject;
	public Image TimerObject;

    public RawImage Photo;
    public GameObject UserInfo, InviteButton;

    public Image Emoticon;

	public CanvasGroup SHandAnimationObject;
	public Text SHandAnimationModifier, SHandAnimationName;
	public GameObject SHandObject;
	public Text SHandModifier;

	public GameObject gameVipSign;

    public List<PlayingCards> HandCard;
    public List<CardObject> HandCardObject;
    public CardObject LowestCard;
    public List<CardObject> PlayedCard;


    public List<List<CardObject>> TripleDictionary, StraightDictionary, FlushDictionary, FullHouseDictionary, FourOfAKindDictionary, StraightFlushDictionary, RoyalFlushDictionary;

	/// <summary>
	/// Bonus multipliers; Renew sets both to 1 so a round without a bonus multiplies by one, and
	/// SpecialHandAnimation replaces SpecialModifier with the running total.
	/// </summary>
	public int MissionModifier, SpecialModifier;

	/// <summary>
	/// Set while an emoticon sequence runs; PlayEmoticon ignores new requests until the sequence's
	/// end callback clears it.
	/// </summary>
	bool m_emoticonPlaying = false;
	/// <summary>
	/// Set once the low-card flip has played, so later updates in the same round don't replay it;
	/// Renew clears it.
	/// </summary>
	bool m_cardWarningFlag = false;



    // Use this for initialization
	void Awake ()
	{
		Renew();
	}

	public void Activate(int playerID, int playerNumber, bool isWaiting, long coins, bool missionObtained, bool alreadyPass, string nickname, int gender, int level, int decoID, bool isVip, bool isAdmin)
	{
		Photo.gameObject.SetActive(true);
        UserInfo.SetActive(true);
        InviteButton.SetActive(false);

        PlayerID = playerID;
		PlayerNumber = playerNumber;
		IsWaiting = isWaiting;
		IsEmpty = false;
        NameLabel.text = nickname;

		CoinLabel.text = CapsaUtilities.ConvertDisplayNumber(coins);
        SetLevel(level);

		// A waiting player shows WAIT; otherwise PASS appears only for a player who already
		// passed, and for anyone else PassObject keeps its current state, so it is a prior Renew
		// that hides it.
		if(IsWaiting)
		{
			PassObject.SetActive(true);

            PassText.text = StringDataManager.GetString("OTHER", "WAIT");

		}else
		{
			if(alreadyPass)
			{
				PassObject.SetActive(true);
				PassText.text = StringDataManager.GetString("OTHER", "PASS");
			}
		}

		if(missionObtained)
			MissionAchievedObject.SetActive(true);
		else
			MissionAchievedObject.SetActive(false);

		if(isVip){
			gameVipSign.SetActive(true);
		}
		else{
			gameVipSign.SetActive(false);
		}

		if(isAdmin){
			SuperAdmin.SetActive(true);
		}
		else{
			SuperAdmin.SetActive(false);
		}

        Gender = gender;

		// Gender 0 picks the male default and any other value the female one; this picture stays
		// if the download below fails.
		if(Gender == 0)
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
		else
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");


        StartCoroutine (GetProfilePicture());

        SetDecoration(decoID);
	}

	public void SetLevel(int level)
	{
		LevelLabel.text = "Lv." + level;

		// Level bands: below 10 is lv1, 10–19 lv2, 20–29 lv3, 30–37 lv4, 38–43 lv5, 44–47 lv6,
		// 48–49 lv7, 50 and up lv8; for example level 35 gets lv4, and zero or negative levels
		// fall into lv1.
		if(level < 10)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv1");
		else if(level < 20)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv2");
		else if(level < 30)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv3");
		else if(level < 38)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv4");
		else if(level < 44)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv5");
		else if(level < 48)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv6");
		else if(level < 50)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv7");
		else 
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv8");

		LevelBG.SetNativeSize();
	}


	public IEnumerator GetProfilePicture()
	{
        // For PlayerID 42 this is ImageURL followed by 42.jpg; the ID is read when the coroutine
        // starts.
        string photoURL = ServerManager.Instance.ImageURL + PlayerID.ToString() + ".jpg";

        WWW WebServer = new WWW(photoURL);

        yield return WebServer;

		// Only a response with no error and a usable texture replaces the default; every other
		// outcome falls back to the gender default.
		if (string.IsNullOrEmpty (WebServer.error)) {
			// Each read of texture makes a new texture, so it is read once and destroyed once copied.
			Texture2D downloaded = WebServer.texture;
		
			if(downloaded != null){
				
				// LoadImage resizes this 1x1 placeholder to the decoded image, so its starting
				// size doesn't matter; the JPEG round trip at quality 100 yields a separate copy
				// before the downloaded texture is destroyed.
				Texture2D PlayerPhoto = new Texture2D (1, 1, TextureFormat.ARGB32, false);

				PlayerPhoto.LoadImage (downloaded.EncodeToJPG (100));
				Destroy (downloaded);

                Photo.texture = PlayerPhoto;

			}else{

				if(Gender == 0)
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
				else
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");

			}

		} else {

			if(Gender == 0)
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			else
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");

		}
		WebServer.Dispose ();
	}

	public void SetDecoration(int decoID)
	{
		Decoration.gameObject.SetActive(true);

		// decoID 0 uses the default frame at full scale; any other ID loads deco plus the ID, so 3
		// loads Images/Decoration/deco3, shrunk to 80 percent after SetNativeSize so the scale
		// applies to the sprite's native size.
		if(decoID == 0)
		{
			Decoration.sprite = Resources.Load<Sprite>("Images/Decoration/DefaultDecoration");
			Decoration.SetNativeSize();
			Decoration.transform.localScale = new Vector3(1,1,1);
		}else
		{
			Decoration.sprite = Resources.Load<Sprite>("Images/Decoration/deco" + decoID);
			Decoration.SetNativeSize();
			Decoration.transform.localScale = new Vector3(0.8f,0.8f,1);
		}

	}

	public void Deactivate()
	{
        Photo.gameObject.SetActive(false);
        UserInfo.SetActive(false);
        InviteButton.SetActive(true);

		// -1 makes ShowProfile_Click ignore this seat, since it opens a profile only for IDs above
		// zero.
		PlayerID = -1;
		PlayerNumber = -1;
		IsEmpty = true;

		IsWaiting = true;

		HandLabelBG.gameObject.SetActive(false);

		
		SetDecoration(0);
		// Stops a photo download still in flight, so a late response cannot overwrite the emptied
		// seat's picture.
		StopAllCoroutines();
	}

	public void Renew()
	{
        m_cardWarningFlag = false;

		HandCard = new List<PlayingCards> ();
		HandCardObject = new List<CardObject> ();

		StraightDictionary = new List<List<CardObject>>();
		FlushDictionary = new List<List<CardObject>>();
		FullHouseDictionary = new List<List<CardObject>>();
		FourOfAKindDictionary = new List<List<CardObject>>();
		StraightFlushDictionary = new List<List<CardObject>>();

		PassObject.SetActive (false);
		TimerObject.gameObject.SetActive (false);

		// Cleared in place rather than replaced, so PlayedCard must already exist when Renew first
		// runs.
		PlayedCard.Clear ();

		HandLabelBG.gameObject.SetActive (false);

		MissionAchievedObject.SetActive (false);

		IsWaiting = false;

		SHandObject.SetActive(false);



		MissionModifier = 1;
		SpecialModifier = 1;
	}

	public void ShowHandNumber()
	{
		HandLabel.text = HandCardObject.Count.ToString ();
		HandLabelBG.gameObject.SetActive (true);

		// Five or fewer cards shows the warning background straight away, without the flip
		// UpdateHandNumber plays.
		if (HandCardObject.Count <= 5) {
			HandLabelBG.sprite = Resources.Load<Sprite> ("Images/WarningHandNumberBG");
		} else {
			HandLabelBG.sprite = Resources.Load<Sprite> ("Images/HandNumberBG");
		}
	}

	public void UpdateHandNumber()
	{
		HandLabel.text = HandCardObject.Count.ToString ();

		if (HandCardObject.Count <= 5) {
			if(!m_cardWarningFlag)
			{
				m_cardWarningFlag = true;

				// The flip scales X to 0 over 0.25s, holds 0.25s, swaps to the warning sprite in
				// the callback, then scales back over 0.25s, about 0.75s in all.
				Sequence handWarningSequence = DOTween.Sequence();

				handWarningSequence.Append(HandLabelBG.transform.DOScale(new Vector3(0, 1,1), 0.25f));
				handWarningSequence.AppendInterval(0.25f);
				handWarningSequence.AppendCallback(() => {
					HandLabelBG.sprite = Resources.Load<Sprite>("Images/WarningHandNumberBG");
					HandLabelBG.transform.DOScale(new Vector3(1, 1,1), 0.25f);
				});


				handWarningSequence.Play();
			}


		} else {
			HandLabelBG.sprite = Resources.Load<Sprite> ("Images/HandNumberBG");
		}
	}

	public void Decoration_Click(int seatIndex)
	{
		SoundManager.instance.PlayButtonSound();

		PopupManager.ShowDecorationPopup (seatIndex);
	}

	public void ShowProfile_Click()
	{

        if (PlayerID > 0)
        {
            SoundManager.instance.PlayButtonSound();

            PopupManager.ShowPlayerProfilePopup(PlayerID, Photo.texture);
        }

	}

	public void PlayEmoticon(Emoticon ID)
	{
		//kalo pas jalan jgn jalanin ini lagi
		if (m_emoticonPlaying) {
			return;
		}

		// Requests arriving during the roughly five seconds the sequence runs (1s bounce plus 4s
		// hold) are dropped, not queued.
		m_emoticonPlaying = true;
		Emoticon.gameObject.SetActive (true);

		Emoticon.transform.localScale = new Vector3 (0.5f,0.5f,1);

		Sequence emoticonSequence = DOTween.Sequence ();

		emoticonSequence.Append (Emoticon.transform.DOScale (new Vector3 (1.5f,1.5f,1), 1f).SetEase(Ease.OutBounce));

		emoticonSequence.AppendInterval(4f);
		emoticonSequence.AppendCallback (() => {
			Emoticon.gameObject.SetActive (false);
			m_emoticonPlaying = false;
		});

		emoticonSequence.Play ();

		// The sprite path ends in the enum's numeric value, so an ID whose value is 2 loads
		// Images/Emoticon/emo2.
		Emoticon.sprite = Resources.Load<Sprite>("Images/Emoticon/emo" + (int)ID);
		Emoticon.SetNativeSize ();
		
	}

	
	public void SpecialHandAnimation(int currentModifier, int totalModifier)
	{

		
		SpecialModifier = totalModifier;
		SHandAnimationObject.gameObject.SetActive(true);
		
		// Alpha and scale are reset because a previous run ends faded to zero with the object
		// still active.
		SHandAnimationObject.alpha = 1f;
		SHandAnimationObject.transform.localScale = new Vector3(0.2f,0.2f,1);
		
		SHandAnimationName.text = CapsaUtilities.getSpecialName(currentModifier);
		SHandAnimationModifier.text = "x" + currentModifier;
		
		Sequence playSequence = DOTween.Sequence();
		
		playSequence.Append(SHandAnimationObject.transform.DOScale(new Vector3(0.8f, 0.8f, 1), 1f).SetEase(Ease.OutBounce));
		
		// After the 1s bounce the popup fades over 2s while the lasting badge shows the total;
		// with currentModifier 2 and totalModifier 4 the popup reads x2 and the badge x4.
		playSequence.AppendCallback(() => {
			SHandAnimationObject.DOFade(0f, 2f).SetEase(Ease.Linear);
			
			SHandObject.SetActive(true);
			
			SHandModifier.text = "x" + totalModifier;
			
			
		});
		
		playSequence.Play();
	}
}

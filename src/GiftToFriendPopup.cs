/*
 * Shows one property and lets the player pick a friend to receive it, either buying it for them
 * from the store or giving away a copy they own. Show fills in the icon, name, bonus and price,
 * clears old friend rows, and subscribes to the server's friend-list event before requesting the
 * list. GenerateFriendsToGift removes that subscription, parses the reply and starts a coroutine
 * that spawns friend rows in batches across frames. The two click handlers refuse to send while
 * currentTargetID is still -1, the value Show resets it to. Update tracks whether the friend list
 * is moving, which nowScrolling and IsVisible report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class GiftToFriendPopup : Popup
{
    /// <summary>
    /// How long the scroll area must stay at one position before nowScrolling turns false; Update
    /// restarts the countdown at this value on every move.
    /// </summary>
    private const float STOP_CHECK_TIME_SEC = 0.1f;
    /// <summary>
    /// Batch limit for CreateFriendObjects; see the check there for how many rows a frame actually
    /// gets.
    /// </summary>
    private const int MAX_GENERATE_FRIEND_OBJECT_PER_FRAME = 6;

    public int ID;
    public Image propertyImage;
    public Text txtName;

    public Text txtPriceRp;
    public Text txtPriceCoins;
    public RectTransform coinsObject;
    public ContentSizeFitter coinsFitterObject;

    public Text txtBonus;
    public GameObject bonusObject;
   
    public RectTransform friendsScrollArea;
    public GameObject friendToGiftObject;
    public Text description;
    public GameObject LoadingCircle;
    /// <summary>
    /// Player ID of the chosen recipient; -1 means none is chosen, and both click handlers then
    /// show a notification instead of sending.
    /// </summary>
    public int currentTargetID;
    public GameObject GiftButton;
    public GameObject GiftOwnedButton;

    [SerializeField] private InputField _nickname;
    [SerializeField] private ScrollRect _friendScrollRect;
    [SerializeField] private RectTransform _friendViewMaskRectTransform;
    [SerializeField] private RectTransform _friendScrollAreaRectTransform;
    /// <summary>
    /// Backing field for loadedFriendObjectCount; Show writes it directly, which skips the setter's
    /// loading-circle toggling.
    /// </summary>
    private int _loadedFriendObjectCount = 0;
    /// <summary>
    /// Area computed in Show around the friend view mask; IsVisible tests row rectangles against
    /// it.
    /// </summary>
    private Rect _visibleRect = new Rect();
    private Vector3 _storedFriendScrollAreaPosition;
    /// <summary>
    /// Counts down while the scroll area stays still; nowScrolling is true while this is above
    /// zero.
    /// </summary>
    private float _remainFriendScrollStopCheckTimeSec;
    /// <summary>
    /// Last search text accepted by OnSearchChange; OnSearchEnd writes it back into the input
    /// field.
    /// </summary>
    private string nickText = string.Empty;
    private bool nickInputEnd;

    public List<Text> GiftToFriendLabels;
    public Text NoFriendText;

    public RectTransform friendsScroller;
    public GameObject FriendsPrefab;

    private List<GiftFriendObject> _friendsTogiftObjects = new List<GiftFriendObject>();

    private void SetupString()
    {
        foreach (Text txt in GiftToFriendLabels)
        {
            txt.text = StringDataManager.GetString("POPUPS", "GTF_GIFTTOFRIEND");
        }
        NoFriendText.text = StringDataManager.GetString("POPUPS", "GTF_NOFRIEND");
    }

    /// <summary>
    /// Any change in the scroll area's position since last frame restarts the 0.1 s countdown;
    /// otherwise it ticks down by the frame time. So nowScrolling stays true until the list has
    /// been still for about 0.1 s.
    /// </summary>
    void Update()
    {
        if (_storedFriendScrollAreaPosition != _friendScrollAreaRectTransform.position)
        {
            _remainFriendScrollStopCheckTimeSec = STOP_CHECK_TIME_SEC;
        }
        else if (_remainFriendScrollStopCheckTimeSec > 0)
        {
            _remainFriendScrollStopCheckTimeSec -= Time.deltaTime;
        }

        _storedFriendScrollAreaPosition = _friendScrollAreaRectTransform.position;
    }

    /// <summary>
    /// propertyID must be a key in PropertyDataManager.Data. inStore true selects the buy layout
    /// with the real price; false selects the give layout, which shows the sell value.
    /// </summary>
    public void Show(int propertyID, bool inStore)
    {
        currentTargetID = -1;
        SetupString();
        _nickname.text = string.Empty;
        ID = propertyID;
        propertyImage.sprite = Resources.Load("Images/Property Icons/prop" + PropertyDataManager.Data[propertyID].ImageCode, typeof(Sprite)) as Sprite;

        propertyImage.SetNativeSize();
        txtName.text = StringDataManager.GetString("PROPERTY", "PROP" + ID + "_NAME");

        print(PropertyDataManager.Data[propertyID].Price);

        //price
        if (PropertyDataManager.Data[propertyID].BonusCoin > 0)
        {
            bonusObject.SetActive(true);
            txtBonus.text = CapsaUtilities.ConvertDisplayNumber(PropertyDataManager.Data[propertyID].BonusCoin) + " " + StringDataManager.GetString("OTHER", "COINS");
        }
        else { bonusObject.SetActive(false); }

        if (inStore)
        {
            GiftButton.SetActive(true);
            GiftOwnedButton.SetActive(false);

            // Cash prices go in the Rp text; any other price type uses the coin field.
            if (PropertyDataManager.Data[propertyID].PriceType == PriceTagType.Cash)
            {
                txtPriceRp.gameObject.SetActive(true);
                coinsObject.gameObject.SetActive(false);

                txtPriceRp.text = MoneyTranslator.translatedComma(PropertyDataManager.Data[propertyID].Price);  
            }
            else
            {
                txtPriceRp.gameObject.SetActive(false);
                coinsObject.gameObject.SetActive(true);

                txtPriceCoins.text = MoneyTranslator.translatedComma(PropertyDataManager.Data[propertyID].Price);
            }
        }
        else
        {
            // Owned items hide the bonus even when it was just shown above, and always display the
            // computed sell value in coins.
            GiftButton.SetActive(false);
            GiftOwnedButton.SetActive(true);
            bonusObject.SetActive(false);

            txtPriceRp.gameObject.SetActive(false);
            coinsObject.gameObject.SetActive(true);

            long totalValue = CapsaUtilities.CalculatePropertySellPrice(PropertyDataManager.Data[propertyID]);
            txtPriceCoins.text = CapsaUtilities.ConvertDisplayNumberForResult(totalValue);
        }


        // This forces the fitter to size the coin object to its new text now, so the sizeDelta
        // read next is current. The object is then shifted left by half its width plus 25; for
        // example, a width of 100 gives x = -75.
        coinsFitterObject.SetLayoutHorizontal();
        coinsObject.anchoredPosition = new Vector2(-(coinsObject.sizeDelta.x * 0.5f) - 25, coinsObject.anchoredPosition.y);


        //friend
        _friendScrollAreaRectTransform.anchoredPosition = new Vector2(0f, _friendScrollAreaRectTransform.anchoredPosition.y);
        _loadedFriendObjectCount = 0;
        // The visible area is centred on the mask's world position and reaches 0.8 of the mask's
        // sizeDelta on each side. For example, a centre of (0,0) and a size of (500,300) give min
        // (-400,-240) and max (400,240).
        Vector2 center = _friendViewMaskRectTransform.position;
        Vector2 margin = _friendViewMaskRectTransform.sizeDelta * 0.8f;
        _visibleRect.min = new Vector2(center.x - margin.x, center.y - margin.y);
        _visibleRect.max = new Vector2(center.x + margin.x, center.y + margin.y);

        ClearFriendObject();

		LoadingCircle.SetActive(true);
		// The subscription is made before the request so the reply cannot be missed.
		// GenerateFriendsToGift removes it again, so each Show handles one reply.
		ServerManager.Instance.OnListAllMyFriends += GenerateFriendsToGift;
		ServerManager.Instance.ListAllMyFriends();
    }

    public override void Hide()
    {
        // Destroying the rows here means the next Show starts from an empty list.
        ClearFriendObject();
        base.Hide();
    }

    /// <summary>
    /// Only unchecks the row toggles; currentTargetID keeps its value.
    /// </summary>
    public void ClearSelectedFriend()
    {
        for (int i = 0, count = _friendsTogiftObjects.Count; i < count; i++)
        {
            _friendsTogiftObjects[i].giftCheckMark.isOn = false;
        }
    }

    public void ClearFriendObject()
    {
        for (int i = _friendsTogiftObjects.Count - 1; i >= 0; i--)
        {
            // Destroy is deferred until the end of the frame, so the objects still exist briefly
            // after the list is cleared.
            Destroy(_friendsTogiftObjects[i].gameObject);
        }
        _friendsTogiftObjects.Clear();
    }

    /// <summary>
    /// The JSON is expected to hold an integer TotalFriend and a Data array whose items carry
    /// PlayerID, Nickname and Gender.
    /// </summary>
    public void GenerateFriendsToGift(string jsonData)
    {
		ServerManager.Instance.OnListAllMyFriends -= GenerateFriendsToGift;
        JObject jsonObj = JObject.Parse(jsonData);

        // TotalFriend is used as the row count, so Data must have at least that many entries.
        int totalFriend = (int)jsonObj["TotalFriend"];
        if (totalFriend > 0)
        {
            description.gameObject.SetActive(false);
            StartCoroutine(CreateFriendObjects(JArray.Parse(jsonObj["Data"].ToString()), totalFriend));
        }
        else { description.gameObject.SetActive(true); LoadingCircle.SetActive(false); }
    }

    #region callback methods
    /// <summary>
    /// Coin-priced items go through BuyProperty; every other price type goes through
    /// BuyPropertyUseDiamond. The popup hides at once without waiting for the server reply.
    /// </summary>
    public void BuyToFriend_Click()
    {
        //Player Buy Property to his Friend
        SoundManager.instance.PlayButtonSound();
        if (currentTargetID == -1)
        {
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("NOTIFICATION", "SELECT_FRIEND_TO_GIVE"));
        }
        else
        {
            if (PropertyDataManager.Data[ID].PriceType == PriceTagType.Coin)
            {
                ServerManager.Instance.BuyProperty(ID, new List<int>() { currentTargetID });
            }
            else
            {
                ServerManager.Instance.BuyPropertyUseDiamond(ID, new List<int>() { currentTargetID });
            }

            Hide();
        }
    }

    public void GiveToFriend_Click()
    {
        //Player Give his Property To Friend
        SoundManager.instance.PlayButtonSound();
        if (currentTargetID == -1)
        {
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("NOTIFICATION", "SELECT_FRIEND_TO_GIVE"));
        }
        else
        {
            // A loading popup covers the wait. HandleSendGiftToFriend closes it and removes the
            // subscription made just below.
            PopupManager.ShowPopup("LoadingTransactionPopup");

			ServerManager.Instance.OnCompleteSendGift += HandleSendGiftToFriend;
			ServerManager.Instance.SendGiftToFriend(currentTargetID, GiftType.Property, ID);
            Hide();
        }
    }

    /// <summary>
    /// Filters rows by a case-insensitive substring match on the nickname. If the field becomes
    /// empty while the last accepted text had more than one character and editing has not ended,
    /// the change is ignored; for example, clearing "ab" mid-edit keeps the "ab" filter. An empty
    /// text shows every row, because Contains("") is true.
    /// </summary>
    public void OnSearchChange(string value)
    {
        if (_nickname.text.Length == 0 && nickText.Length > 1 && !nickInputEnd)
        {
            return;
        }

        nickInputEnd = false;
		nickText = _nickname.text;

        for (int i = 0, count = _friendsTogiftObjects.Count; i < count; i++)
        {
            GiftFriendObject tempFriend = _friendsTogiftObjects[i];

            if (tempFriend.friendsName.text.ToLower().Contains(nickText.ToLower()))
            {
                tempFriend.gameObject.SetActive(true);
            }
            else
            {
                tempFriend.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Marks editing as finished and puts the last accepted text back in the field.
    /// </summary>
    public void OnSearchEnd(string value)
    {
        nickInputEnd = true;
        _nickname.text = nickText;
    }
    #endregion

    public bool nowScrolling
    {
        get { return _remainFriendScrollStopCheckTimeSec > 0f; }
    }

    /// <summary>
    /// True only when both corners lie inside the visible area, so the whole rectangle must fit.
    /// </summary>
    public bool IsVisible(Rect rect)
    {
        return _visibleRect.Contains(rect.min) && _visibleRect.Contains(rect.max);
    }

    public int loadedFriendObjectCount
    {
        get
        {
            return _loadedFriendObjectCount;
        }
        // The circle shows for any positive count and hides at zero or below, and it is only
        // switched when its state differs.
        set
        {
            _loadedFriendObjectCount = value;
            if (_loadedFriendObjectCount > 0 && LoadingCircle.activeSelf == false)
            {
                LoadingCircle.SetActive(true);
            }
            else if (_loadedFriendObjectCount <= 0 && LoadingCircle.activeSelf == true)
            {
                LoadingCircle.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Assumes the current scene is a ProfileScene and reduces that scene's current item count. The
    /// reply text is not read.
    /// </summary>
    public void HandleSendGiftToFriend(string jsonData)
    {
        PopupManager.HidePopups("LoadingTransactionPopup");
		ServerManager.Instance.OnCompleteSendGift -= HandleSendGiftToFriend;

        ProfileScene profileScene = SceneManager.CurrentScene as ProfileScene;
        profileScene.CurrentItem.DecreaseItem();
        

        PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "SENT_PROPERTY_SUCCESS"), new Color(124.0f / 255.0f, 239.0f / 255.0f, 1));
    }

    private IEnumerator CreateFriendObjects(JArray friendDatas, int totalFriend)
    {
        // j counts rows since the last yield and is checked before it is incremented. The first
        // yield comes after the eighth row (j reaches 7), and after that one comes every seven
        // rows.
        for (int i = 0, j = 0 ;i < totalFriend ;i++)
        {
            GameObject GO = Instantiate(FriendsPrefab);
            RectTransform rectTransform = GO.GetComponent<RectTransform>();
            rectTransform.SetParent(friendsScroller);
            // Each row is parented under friendsScroller and scaled to 0.9, then given its data
            // and a reference to this popup.
            rectTransform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            GiftFriendObject tempFriendObject = GO.GetComponent<GiftFriendObject>();

            int playerID = (int)friendDatas[i]["PlayerID"];
            string nickname = friendDatas[i]["Nickname"].ToString();
            // Gender arrives as an integer and is cast straight to GenderType.
            GenderType gender = (GenderType)(int)friendDatas[i]["Gender"];

            tempFriendObject.Activate(playerID, nickname, gender, this);

            _friendsTogiftObjects.Add(tempFriendObject);

            if (j > MAX_GENERATE_FRIEND_OBJECT_PER_FRAME)
            {
                j = 0;
                yield return new WaitForEndOfFrame();
            }
            ++j;
        }
    }
}

/*
 * Builds and runs a Unity store screen with coin, VIP girl, property and diamond tabs. Start
 * initialises billing, fills in the labels, and creates the item prefabs for each shop from its
 * data manager at fixed horizontal steps. It then selects the first diamond and coin entries,
 * opens the tab given by the static fields, and positions the girl scroller. Other scenes can set
 * openedTabs, openPropertyTab and capsagirlIDToShow before loading this scene; tab activation
 * resets the first two. A diamond purchase is an event chain (purchase, consume, server apply) in
 * which each stage unsubscribes its own handlers and subscribes the next.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null

public class StoreScene : Scene
{
	/// <summary>
	/// Characters per voucher input field. Together with MAX_DIAMOND_VOUCHER_KEY this makes a full
	/// key of 5 * 5 = 25 characters, the length CheckDiamondVoucherKey requires before it enables
	/// the top-up button.
	/// </summary>
	private const int MAX_DIAMOND_VOUCHER_SUB_KEY_LENGTH = 5;
	private const int MAX_DIAMOND_VOUCHER_KEY = 5;

	/// <summary>
	/// Index into StoreTabs that FirstStoreActivator opens on Start. Both activators set it back to
	/// 3, so a value set by another scene only affects the next load of this scene.
	/// </summary>
	public static int openedTabs = 3;
	public static bool openPropertyTab = false;
	/// <summary>
	/// Read by CapsagirlActivator, which scrolls so that this girl's card is in view. Girls are
	/// placed 800 units apart.
	/// </summary>
	public static int capsagirlIDToShow;

	/// <summary>
	/// Keyed by DiamondDataManager key and holding only entries that are not special offers. Start
	/// shows whichever key the dictionary enumerates first, so it needs at least one entry.
	/// </summary>
	private Dictionary<string, StoreDiamondObject> _diamondsInStore = new Dictionary<string, StoreDiamondObject>();

	#region Store Tab Variables
	public Image storeRoomBG;

	public Text CoinTabText;
	public Text VIPTabText;
	public Text PropertiesTabText;
	public Text DiamondTabText;
	public Text MyDiamondsText;
	public Text GameItems;
	public Text PropertyTreasures;
	public Text PropertyTransport;
	public Text PropertyHouses;
	public Text PropertyHobby;
	public Text[] PropertyTabTips;
	public List<StoreTab> StoreTabs;

	/// <summary>
	/// Index 0 of PropertyTabTips is left untouched, and indexes 1 to 4 all get the same string, so
	/// the array needs at least five elements.
	/// </summary>
	private void SetupString()
	{
		this.CoinTabText.text = StringDataManager.GetString("SCENES", "STORE_COINS");
		this.VIPTabText.text = StringDataManager.GetString("SCENES", "STORE_VIPGIRLS");
		this.PropertiesTabText.text = StringDataManager.GetString("SCENES", "STORE_ITEMS");
		this.DiamondTabText.text = StringDataManager.GetString("SCENES", "STORE_DIAMOND");
		this.MyDiamondsText.text = StringDataManager.GetString("SCENES", "STORE_MYDIAMONDS");
		this.PropertyTreasures.text = StringDataManager.GetString("OTHER", "PROPERTY_TREASURES");
		this.PropertyTransport.text = StringDataManager.GetString("OTHER", "PROPERTY_TRANSPORT");
		this.PropertyHouses.text = StringDataManager.GetString("OTHER", "PROPERTY_HOUSES");
		this.PropertyHobby.text = StringDataManager.GetString("OTHER", "PROPERTY_HOBBY");
		this.GameItems.text = StringDataManager.GetString("OTHER", "GAME_ITEMS");
		this.diamondInfo.text = StringDataManager.GetString("OTHER", "STORE_DIAMOND_TXT");
		this.PropertyTabTips[1].text = this.PropertyTabTips[2].text = this.PropertyTabTips[3].text = this.PropertyTabTips[4].text = StringDataManager.GetString("OTHER", "PROPERTY");
	}

	
	#endregion

	#region CoinsInStore
	public List<StoreCoinsObject> CoinsInStore;
	public Button buyCoins;

	public Text txtBuyCoins;
	public Text txtBuyCoins2;

	public Text coinsStoreDescriptions;

	public int currentValue;
	public int currentDiscount;
	public int price;
	/// <summary>
	/// Set from the selected coin object's storeID. BuyCoin_Click sends this value plus one to the
	/// server.
	/// </summary>
	public int CurrentCoinID;

	public RectTransform coinsStoreScroller;
	public RectTransform coinsHighlighter;

	public GameObject CoinsInStorePrefab;
	#endregion

	#region DiamondsInStore

	[SerializeField] private GameObject _diamondVoucherTypePrefab;
	[SerializeField] private GameObject _diamondVoucherItemPrefab;
	[SerializeField] private GameObject _diamondVoucherLoading;
	[SerializeField] private Text _diamondVoucherText;
	[SerializeField] private Text _diamondVoucherConversionRatesText;
	[SerializeField] private RectTransform _diamondVoucherTypeRoot;
	[SerializeField] private RectTransform _diamondVoucherItemRoot;
	[SerializeField] private InputField[] _diamondVoucherKeys;
	[SerializeField] private Button _diamondVoucherTopUpButton;
	/// <summary>
	/// Its enum name forms the string key "VOUCHER_" + name when the labels are refreshed.
	/// </summary>
	private VoucherType _selectedVoucherType;

	[SerializeField] private RectTransform _diamondsStoreScroller;
	[SerializeField] private RectTransform _diamondsHighlighter;

	[SerializeField] private GameObject _diamondsInStorePrefab;

	[SerializeField] private Text _diamondsStoreDescription;
	[SerializeField] private Text _buyDiamons;
	[SerializeField] private Text _diamondPrice;
	[SerializeField] private DiamondDisplay _diamondDisplay;

    public Text diamondInfo;

    private DiamondData _currentDiamondData;

	/// <summary>
	/// A single static buffer shared by CombineDiamondVoucherKey and DiamondsTextChange. Each user
	/// clears it before use, so one use must finish before the other starts.
	/// </summary>
	private static StringBuilder _stringBuilder = new StringBuilder();

	public List<StoreCapsagirlObjects> CapsagirlsInStore;
	
	#endregion

	#region CapsaGirlsInstore
	public ScrollRectCenterOnChild capsagirlStoreScrollRect;
	public RectTransform capsagirlStoreScroller;
	public GameObject CapsaGirlInStorePrefab;
	public bool isTooltipActive = false;
	public float timeToCloseTooltip = 0;
	#endregion

	#region PropertiesInstore
	public List<PropertiesTab> PropertiesTabs;
	[HideInInspector]
	public List<PropertyInStoreObject> PropertiesInStore;
	[HideInInspector]
	public List<GameItemsStoreObject> GameItemInStore;
	public RectTransform propertyStoreScroller;
	public List<RectTransform> allPropertyStoreTypes;
	public GameObject PropertyInStorePrefab;
	public GameObject GameItemsStorePrefab;
	public List<Button> LeftArrows;
	public List<Button> RightArrows;
	public List<float> propertiesEdge;
	#endregion

	#region Start
	
	
	/// <summary>
	/// The order of calls matters here. The Generate calls fill CoinsInStore, _diamondsInStore and
	/// propertiesEdge, and the calls that follow index into those collections. FirstStoreActivator
	/// may call PropertyWindowActivator, which reads propertiesEdge.
	/// </summary>
	private void Start()
	{
		BillingManager.instance.init();
		SetupString();
		GenerateCoinsShop();
		GenerateCapsagirlShop();
		GeneratePropertyShop();
		GenerateDiamondsShop();

		var diamondKeys = new List<string>(_diamondsInStore.Keys);
		DiamondsTextChange(_diamondsInStore[diamondKeys[0]]);

		FirstStoreActivator(openedTabs);
		CoinsTextChange(this.CoinsInStore[0]);
		CapsagirlActivator();
		ResetPropertiesPosition();
		// A non-zero active girl id selects the VIP background; otherwise the in-room background
		// is loaded.
		if ((int)ServerManager.Instance.PlayerData.ActiveGirl > 0)
		{
			this.changeBgImage();
		}
		else
		{
			this.storeRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
		}
    }

    #endregion
    #region Fixed Update And Button Functions

    /// <summary>
    /// Runs once per physics step. Inside FixedUpdate, Time.deltaTime returns the fixed step, so
    /// the tooltip timer still measures seconds. The back key is also polled here.
    /// </summary>
    private void FixedUpdate()
	{
		this.DisablingAllTooltip();
		this.BackFunc();
	}

	public void BackFunc()
	{
		if (AndroidKeyFunction.isBackButton())
		{
			this.OpenMainMenuScene();
		}
	}

	public void changeBgImage()
	{
		this.storeRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
	}

	public void OpenMainMenuScene()
	{
		SoundManager.instance.PlayButtonSound();
		SceneManager.LoadScene("MainMenuScene");
	}

	public void OpenStoreScene()
	{
		SoundManager.instance.PlayButtonSound();
		SceneManager.LoadScene("StoreScene");
	}

	public void Friend_Click()
	{
		SoundManager.instance.PlayButtonSound();
		SceneManager.LoadScene("FriendsScene");
	}

    #endregion

	#region Settings Popup
	
	public void ShowSettingsPopup()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup("SettingsPopup");
	}

	#endregion
	
	#region Tab Functions
	
	/// <summary>
	/// parameter is ID of the store to be opened.
	/// </summary>
	/// <param name="storeID"></param>
	public void StoreActivator(int storeID)
	{
		for (int i = 0; i < this.StoreTabs.Count; i++)
		{
			if (i == storeID)
			{
				this.StoreTabs[i].LightStore();
			}
			else
			{
				this.StoreTabs[i].UnlightStore();
			}
		}
		openedTabs = 3;
		openPropertyTab = false;
	}

	/// <summary>
	/// The only thing different from this, is that this only activates once on the Start function
	/// </summary>
	/// <param name="storeID"></param>
	public void FirstStoreActivator(int storeID)
	{
		for (int i = 0; i < this.StoreTabs.Count; i++)
		{
			if (i == storeID)
			{
				this.StoreTabs[i].OpenStore();
			}
			else
			{
				this.StoreTabs[i].UnlightStore();
			}
		}
		if (openPropertyTab)
		{
			this.PropertyWindowActivator(1);
		}
		openedTabs = 3;
		openPropertyTab = false;
	}

	public void CapsagirlActivator()
	{
		// The x offset is 2000 - id * 800. For example, id 0 gives 2000, id 1 gives 1200 and id 3
		// gives -400, one card width per step.
		this.capsagirlStoreScroller.anchoredPosition = new Vector2(2000 - StoreScene.capsagirlIDToShow * 800, this.capsagirlStoreScroller.anchoredPosition.y);
	}

	#endregion

	#region Coins Function

	/// <summary>
	/// Records the pack as current and builds its text. The discount line is appended only when
	/// discountPercentage is above zero. The price uses "#,##0", so 12345 shows as "12,345".
	/// </summary>
	public void CoinsTextChange(StoreCoinsObject target)
	{
		this.CurrentCoinID = target.storeID;
		this.coinsStoreDescriptions.text = string.Format(StringDataManager.GetString("OTHER", "BUY_COINS_NOW"), CapsaUtilities.ConvertDisplayNumber(target.coins));
		if (target.discountPercentage > 0)
		{
			this.coinsStoreDescriptions.text += string.Format(StringDataManager.GetString("OTHER", "BUY_DISCOUNT"), target.discountPercentage);
		}
		this.txtBuyCoins.text = StringDataManager.GetString("OTHER", "BUY");
		this.txtBuyCoins2.text = target.discountedPrice.ToString("#,##0");
	}
	public void GenerateCoinsShop()
	{
		// The content is sized to (Count - 1) * 215 + 200, which covers item centres from 100 to
		// (Count - 1) * 215 + 100 plus a 100 margin on each side. With 5 packs the width is 1060.
		this.coinsStoreScroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (CoinDataManager.Data.Count - 1) * 215f + 200f);
		int i = 1;
		int count = CoinDataManager.Data.Count + 1;
		// i runs from 1 to Count, and Data is read at those same indexes.
		while (i < count)
		{
			GameObject obj = UnityEngine.Object.Instantiate(this.CoinsInStorePrefab);
			obj.name = this.CoinsInStorePrefab.name + i;
			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.SetParent(this.coinsStoreScroller);
			rect.localScale = Vector3.one;
			// Item i is centred at (i - 1) * 215 + 100, which gives 100, 315, 530 and so on.
			rect.anchoredPosition = new Vector2((i - 1) * 215f + 100f, 0f);
			StoreCoinsObject itemObj = obj.GetComponent<StoreCoinsObject>();
			itemObj.Init(CoinDataManager.Data[i], this.coinsHighlighter);
			this.CoinsInStore.Add(itemObj);
			i++;
		}
	}

	#endregion
	
	#region Diamonds function

	/// <summary>
	/// Stores the type, refreshes the two labels from the localised type name, hides the type
	/// picker, and rebuilds the item list for that type.
	/// </summary>
	public void ChangeDiamondVoucherType(VoucherType type)
	{
		_selectedVoucherType = type;
		var voucherTypeText = StringDataManager.GetString("OTHER", "VOUCHER_" + _selectedVoucherType);
		_diamondVoucherText.text = voucherTypeText;
		_diamondVoucherConversionRatesText.text = string.Format(StringDataManager.GetString("OTHER", "VOUCHER_CONVERSION_RATES"), voucherTypeText);
		_diamondVoucherTypeRoot.gameObject.SetActive(false);
		GenerateDiamondVoucherItemList(type);
	}

	/// <summary>
	/// Called as a field is edited. When a field reaches 5 characters, focus jumps to the next
	/// field in array order; the last field keeps focus. The button state is recomputed on every
	/// call, so deleting a character disables it again.
	/// </summary>
	public void CheckDiamondVoucherKey(InputField current)
	{
		if (current.text.Length == MAX_DIAMOND_VOUCHER_SUB_KEY_LENGTH)
		{
			for (int i = 0, count = _diamondVoucherKeys.Length; i < count; i++)
			{
				if (_diamondVoucherKeys[i] == current)
				{
					if (i < count  - 1)
					{
						_diamondVoucherKeys[i + 1].Select();
					}
					break;
				}
			}
		}

		_diamondVoucherTopUpButton.enabled = (CombineDiamondVoucherKey().Length == MAX_DIAMOND_VOUCHER_SUB_KEY_LENGTH * MAX_DIAMOND_VOUCHER_KEY);
	}

	/// <summary>
	/// Adds one entry per VoucherType value, in enum order, appending each to the end of the type
	/// root.
	/// </summary>
	private void GenerateDiamondVoucherTypeList()
	{
		var voucherTypes = (VoucherType[]) Enum.GetValues(typeof(VoucherType));
		for (int i = 0, count = voucherTypes.Length; i < count; i++)
		{
			var obj = Instantiate(_diamondVoucherTypePrefab) as GameObject;
			var rect = obj.GetComponent<RectTransform>();
			rect.SetParent(_diamondVoucherTypeRoot);
			rect.localScale = Vector3.one;
			rect.SetAsLastSibling();

			var typeObj = obj.GetComponent<StoreDiamondVoucherTypeObject>();
			typeObj.Init(voucherTypes[i]);
		}
	}

	/// <summary>
	/// Removes every existing item first, so switching types does not stack lists.
	/// </summary>
	private void GenerateDiamondVoucherItemList(VoucherType type)
	{
		while (_diamondVoucherItemRoot.childCount > 0)
		{
			var child = _diamondVoucherItemRoot.GetChild(0);
			// Detaching and DestroyImmediate both lower childCount at once, which lets the while
			// loop end. A deferred Destroy alone would leave the child in place this frame, and
			// the loop would never finish.
			child.SetParent(null);
			child.gameObject.SetActive(false);
			DestroyImmediate(child.gameObject);
		}

		var datas = DiamondVoucherDataManager.GetDatas(type);
		for (int i = 0, count = datas.Length; i < count; i++)
		{
			var data = datas[i];
			var obj = Instantiate(_diamondVoucherItemPrefab) as GameObject;
			var rect = obj.GetComponent<RectTransform>();
			rect.SetParent(_diamondVoucherItemRoot);
			rect.localScale = Vector3.one;
			rect.SetAsLastSibling();

			var itemObj = obj.GetComponent<StoreDiamondVoucherObject>();
			itemObj.Init(data);
		}
	}

	/// <summary>
	/// Joins the field texts in array order with no separator, so five full fields give a
	/// 25-character key.
	/// </summary>
	private string CombineDiamondVoucherKey()
	{
		// remove all
		_stringBuilder.Remove(0, _stringBuilder.Length);
		for (int i = 0, count = _diamondVoucherKeys.Length; i < count; i++)
		{
			_stringBuilder.Append(_diamondVoucherKeys[i].text);
		}

		return _stringBuilder.ToString();
	}

	/// <summary>
	/// Passing null clears the selection and leaves the labels unchanged. Otherwise the highlighter
	/// moves onto the item's world position, the description and price are rebuilt, and the diamond
	/// counter is reset to its loading text.
	/// </summary>
	public void DiamondsTextChange(StoreDiamondObject target)
	{
		if (target == null)
		{
			_currentDiamondData = null;
			return;
		}

		_currentDiamondData = target.data;
		if (_diamondsHighlighter != null)
		{
			_diamondsHighlighter.position = target.GetComponent<RectTransform>().position;
		}

		_stringBuilder.Remove(0, _stringBuilder.Length);
		// The diamond count uses "#,##0", so 1500 becomes "1,500". The bonus-coin line is appended
		// only when bonusCoins is above zero.
		_stringBuilder.AppendFormat(StringDataManager.GetString("OTHER", "BUY_DIAMONDS_NOW"), _currentDiamondData.diamonds.ToString("#,##0"));
		if (_currentDiamondData.bonusCoins > 0)
		{
			_stringBuilder.AppendFormat(StringDataManager.GetString("OTHER", "BUY_BONUS_COINS"), CapsaUtilities.ConvertDisplayNumber(_currentDiamondData.bonusCoins));
		}
		_diamondsStoreDescription.text = _stringBuilder.ToString();
		_buyDiamons.text = StringDataManager.GetString("OTHER", "TOP_UP");

		_stringBuilder.Remove(0, _stringBuilder.Length);
		_stringBuilder.Append(StringDataManager.GetString("OTHER", "CURRENCY"));
		_stringBuilder.Append(" ");
		// "#,##0.###" keeps up to three decimals and drops trailing zeros, so 4.99 shows "4.99"
		// and 12000 shows "12,000".
		_stringBuilder.AppendFormat("{0:#,##0.###}", _currentDiamondData.price);
		_diamondPrice.text = _stringBuilder.ToString();

		_diamondDisplay.diamondValue = StringDataManager.GetString("OTHER", "DIAMOND_LOADING_STORE");
		_diamondDisplay.UpdateValue();
	}

	/// <summary>
	/// Lays out every diamond pack except special offers in one row, spaced by the prefab's own
	/// width.
	/// </summary>
	private void GenerateDiamondsShop()
	{
		float originalWidth = _diamondsInStorePrefab.GetComponent<RectTransform>().sizeDelta.x;
		int displayIndex = 0;
		var keys = new List<string>(DiamondDataManager.data.Keys);
		for (int i = 0, count = keys.Count; i < count; i++)
		{
			var data = DiamondDataManager.data[keys[i]];
			// Skipped entries do not advance displayIndex, so the shown items stay contiguous with
			// no gaps.
			if (data.isSpecialOffer == true)
			{
				continue;
			}

			var obj = Instantiate(_diamondsInStorePrefab) as GameObject;
			var rect = obj.GetComponent<RectTransform>();
			rect.SetParent(_diamondsStoreScroller);
			rect.localScale = Vector3.one;
			rect.anchoredPosition = new Vector2(displayIndex * originalWidth + 100f, 0);
			var itemObj = obj.GetComponent<StoreDiamondObject>();
			// Init receives a 1-based display position. The key is the DiamondDataManager key,
			// which Start later uses to pick the first selection.
			itemObj.Init(data, displayIndex + 1);
			_diamondsInStore.Add(keys[i], itemObj);
			displayIndex++;
		}
		// With a prefab width of 200 and 4 items, the items sit at 100, 300, 500 and 700, and the
		// content is 3 * 200 + 200 = 800 wide.
		_diamondsStoreScroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (displayIndex - 1) * originalWidth + 200f);
	}
	#endregion

	#region Buying Part

	/// <summary>
	/// Guests only get a sign-in prompt. Otherwise the loading overlay stays up until a result
	/// popup is closed. This needs _currentDiamondData to be set, which Start does.
	/// </summary>
	public void BuyDiamond_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
		{
			PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "NEED_SIGN_IN"),
				StringDataManager.GetString("OTHER", "SIGN_IN"),
				StringDataManager.GetString("OTHER", "CANCEL"),
				delegate
				{
					PopupManager.ShowPopup("SignInPopup");
				});
		}
		else
		{
			_diamondVoucherLoading.SetActive(true);
			// Handlers are added on each click and removed by whichever callback fires, so only
			// one purchase flow should run at a time.
			BillingManager.instance.onPuchaseFailed += OnPurchaseFailed;
			BillingManager.instance.onPuchaseFinished += OnPurchaseFinished;
			BillingManager.purchase(_currentDiamondData.ID);
		}
	}

	/// <summary>
	/// Moves from the purchase stage to the consume stage: it drops the purchase handlers, listens
	/// for the consume result, and consumes the purchased SKU.
	/// </summary>
	private void OnPurchaseFinished(BillingResult result)
	{
		BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
		BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
		BillingManager.instance.onConsumeFailed += OnConsumeFailed;
		BillingManager.instance.onConsumeFinished += OnConsumeFinished;
		BillingManager.consume(result.purchase.SKU);
	}

	/// <summary>
	/// Shows the billing response code and message. The overlay is hidden only when this popup
	/// reports onFinished.
	/// </summary>
	private void OnPurchaseFailed(BillingResult result)
	{
		BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
		BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
		NotificationPopup popup = PopupManager.ShowNotificationPopup("Failed : " + result.response.ToString() + " " + result.message) as NotificationPopup;
		popup.onFinished += HideLoadingObject;
	}

	/// <summary>
	/// Removing handlers that are already detached has no effect, so clearing all four here is
	/// harmless. The billing result is then passed to the server, which is listened to for success
	/// or failure.
	/// </summary>
	private void OnConsumeFinished(BillingResult result)
	{
		BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
		BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
		BillingManager.instance.onConsumeFinished -= OnConsumeFinished;
		BillingManager.instance.onConsumeFailed -= OnConsumeFailed;
		ServerManager.Instance.OnGoogleInAppSuccessConsume += OnGoogleInAppSucceedApply;
		ServerManager.Instance.OnGoogleInAppFailedConsume += OnGoogleInAppFailedApply;
		ServerManager.Instance.RequestApplyGooglePurchase(result);
	}

	private void OnConsumeFailed(BillingResult result)
	{
		BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
		BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
		BillingManager.instance.onConsumeFinished -= OnConsumeFinished;
		BillingManager.instance.onConsumeFailed -= OnConsumeFailed;
		NotificationPopup popup = PopupManager.ShowNotificationPopup("Failed : " + result.response.ToString() + " " + result.message) as NotificationPopup;
		popup.onFinished += HideLoadingObject;
	}

	/// <summary>
	/// Asks for a fresh diamond balance and reports the pack size. The SKU must be a key of
	/// DiamondDataManager.data, otherwise the lookup throws before the popup appears.
	/// </summary>
	private void OnGoogleInAppSucceedApply(BillingResult result)
	{
		_diamondDisplay.diamondValue = StringDataManager.GetString("OTHER", "DIAMOND_LOADING_STORE");
		_diamondDisplay.OnRequestDiamonds();
		ServerManager.Instance.OnGoogleInAppSuccessConsume -= OnGoogleInAppSucceedApply;
		ServerManager.Instance.OnGoogleInAppFailedConsume -= OnGoogleInAppFailedApply;
		NotificationPopup popup = PopupManager.ShowNotificationPopup("Diamonds " + DiamondDataManager.data[result.purchase.SKU].diamonds + StringDataManager.GetString("POPUPS", "BUY_DIAMOND_INFO")) as NotificationPopup;
		popup.onFinished += HideLoadingObject;
	}

	private void OnGoogleInAppFailedApply(BillingResult result)
	{
		ServerManager.Instance.OnGoogleInAppSuccessConsume -= OnGoogleInAppSucceedApply;
		ServerManager.Instance.OnGoogleInAppFailedConsume -= OnGoogleInAppFailedApply;
		NotificationPopup popup = PopupManager.ShowNotificationPopup("Purchase Item Apply Failed!") as NotificationPopup;
		popup.onFinished += HideLoadingObject;
	}

	private void HideLoadingObject()
	{
		_diamondVoucherLoading.SetActive(false);
	}
	#endregion
	
	#region CapsagirlFunctions
	
	/// <summary>
	/// Creates one card for each girl id from 1 to Count - 1; id 0 gets no card. Each card's
	/// RectTransform is also registered in TargetList so the scroll rect can centre on it.
	/// </summary>
	public void GenerateCapsagirlShop()
	{
		// Cards are centred at i * 800 + 640. For Count 4, three cards sit at 640, 1440 and 2240,
		// and the width is 2 * 800 + 1280 = 2880, leaving 640 past the last centre.
		this.capsagirlStoreScroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (GirlDataManager.Data.Count - 2) * 800 + 1280);
		this.capsagirlStoreScroller.anchoredPosition = new Vector2(0f, this.capsagirlStoreScroller.anchoredPosition.y);
		this.capsagirlStoreScrollRect.TargetList = new RectTransform[GirlDataManager.Data.Count - 1];
		for (int i = 0; i < GirlDataManager.Data.Count - 1; i++)
		{
			CapsaGirl girlId = (CapsaGirl)(i + 1);
			GameObject obj = UnityEngine.Object.Instantiate(this.CapsaGirlInStorePrefab);
			obj.name = GirlDataManager.Data[girlId].Name[(int)StringDataManager.ActiveLanguages];
			StoreCapsagirlObjects itemObj = obj.GetComponent<StoreCapsagirlObjects>();
			RectTransform rect = obj.GetComponent<RectTransform>();
			this.CapsagirlsInStore.Add(itemObj);
			this.capsagirlStoreScrollRect.TargetList[i] = rect;
			rect.SetParent(this.capsagirlStoreScroller);
			rect.localScale = new Vector3(1f, 1f, 1f);
			itemObj.nameCapsagirl = GirlDataManager.Data[girlId].Name[(int)StringDataManager.ActiveLanguages];
			itemObj.priceCapsagirl = GirlDataManager.Data[girlId].Price;
			itemObj.coinsCapsagirl = GirlDataManager.Data[girlId].BonusCoin;
			itemObj.expireDate = GirlDataManager.Data[girlId].Duration;
			// The sprite path uses the enum name of girlId.
			itemObj.spriteCapsagirl = Resources.Load("Images/CapsaGirls/" + girlId, typeof(Sprite)) as Sprite;
			itemObj.listBonusAttachment = GirlDataManager.Data[girlId].Abilities;
			itemObj.CapsaGirlsStoreID = (int)GirlDataManager.Data[girlId].GirlID;
			rect.anchoredPosition = new Vector2(i * 800 + 640, 0f);
			itemObj.Init();
		}
	}
	
	#endregion

	#region Functions To Be Triggered In FixedUpdate
	/// <summary>
	/// Once a tooltip is active, time builds up until it passes 3 seconds. Then every girl card's
	/// tooltip is closed and the timer is cleared. ActivateTooltip restarts the count from zero.
	/// </summary>
	public void DisablingAllTooltip()
	{
		if (this.isTooltipActive)
		{
			this.timeToCloseTooltip += Time.deltaTime;
			if (this.timeToCloseTooltip > 3f)
			{
				for (int i = 0; i < this.CapsagirlsInStore.Count; i++)
				{
					this.CapsagirlsInStore[i].DisableTooltip();
				}
				this.timeToCloseTooltip = 0f;
				this.isTooltipActive = false;
			}
		}
	}
	#endregion

	#region Operational Functions Called By Triggers

	public void displayDiamond()
	{
		this._diamondDisplay.diamondValue = StringDataManager.GetString("OTHER", "DIAMOND_LOADING_STORE");
		this._diamondDisplay.OnRequestDiamonds();
	}

	public void ActivateTooltip()
	{
		this.isTooltipActive = true;
		this.timeToCloseTooltip = 0f;
	}


	public void DeactivateTooltip()
	{
		this.isTooltipActive = false;
		this.timeToCloseTooltip = 0f;
	}

	public void ResetCapsagirlPosition()
	{
		this.capsagirlStoreScroller.anchoredPosition = new Vector2(400f, this.capsagirlStoreScroller.anchoredPosition.y);
	}

	/// <summary>
	/// Enables a card only while its x offset from the scroll rect lies strictly within plus or
	/// minus the screen resolution width, and disables every other card.
	/// </summary>
	public void CheckActiveCapsagirl()
	{
		for (int i = 0; i < this.CapsagirlsInStore.Count; i++)
		{
			if (this.CapsagirlsInStore[i].transform.position.x - this.capsagirlStoreScrollRect.transform.position.x < Screen.currentResolution.width)
			{
				if (this.CapsagirlsInStore[i].transform.position.x - this.capsagirlStoreScrollRect.transform.position.x > -1 * Screen.currentResolution.width)
				{
					this.CapsagirlsInStore[i].gameObject.SetActive(true);
					continue;
				}
			}
			this.CapsagirlsInStore[i].gameObject.SetActive(false);
		}
	}
	#endregion

	#region PropertiesInStore

	/// <summary>
	/// Highlights the chosen property window, scrolls every category back to x = 0, and then
	/// refreshes the arrow colours of every category for that position.
	/// </summary>
	public void PropertyWindowActivator(int propertyID)
	{
		for (int i = 0; i < this.PropertiesTabs.Count; i++)
		{
			if (i == propertyID)
			{
				this.PropertiesTabs[i].LightWindow();
			}
			else
			{
				this.PropertiesTabs[i].UnlightWindow();
			}
		}
		this.ResetPropertiesPosition();
		for (int i = 0; i < allPropertyStoreTypes.Count; i++)
		{
			this.DetectPropertyArrowIndicator(i);
		}
	}

	/// <summary>
	/// Works in two passes over the same property ids. The first counts the priced items (Price
	/// &gt; 0) in each category to size the rows; the second creates the items and places each one
	/// in its row's next slot.
	/// </summary>
	public void GeneratePropertyShop()
	{
		// itemCounts holds the item count for each category and nextSlots the next slot to place in each.
		// Indexes: 0 game items, 1 transport, 2 houses, 3 treasury, 4 hobby.
		int[] itemCounts = new int[this.allPropertyStoreTypes.Count];
		int[] nextSlots = new int[this.allPropertyStoreTypes.Count];
		for (int i = 0; i < this.allPropertyStoreTypes.Count; i++)
		{
			itemCounts[i] = 0;
			nextSlots[i] = 0;
		}
		List<int> propertyIDs = new List<int>(PropertyDataManager.Data.Keys);
		for (int j = 0; j < propertyIDs.Count; j++)
		{
			PropertyData propertyData;
			if (PropertyDataManager.Data.TryGetValue(propertyIDs[j], out propertyData) && propertyData.Price > 0)
			{
				if (propertyData.PropertyType == PropertyCategory.GameItems)
				{
					itemCounts[0]++;
				}
				else if (propertyData.PropertyType == PropertyCategory.Transport)
				{
					itemCounts[1]++;
				}
				else if (propertyData.PropertyType == PropertyCategory.Houses)
				{
					itemCounts[2]++;
				}
				else if (propertyData.PropertyType == PropertyCategory.Treasury)
				{
					itemCounts[3]++;
				}
				else if (propertyData.PropertyType == PropertyCategory.Hobby)
				{
					itemCounts[4]++;
				}
			}
		}
		for (int i = 0; i < this.allPropertyStoreTypes.Count; i++)
		{
			// A row is (n - 2) * 210 + 430 wide and its scroll edge is (width - 850) / 2 - 10. For
			// example, 6 items give 1270 and an edge of 200, while 2 items give 430 and an edge of
			// -220.
			this.allPropertyStoreTypes[i].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (itemCounts[i] - 2) * 210 + 430);
			this.propertiesEdge.Add((this.allPropertyStoreTypes[i].sizeDelta.x - 850f) / 2f - 10f);
		}
		this.ResetPropertiesPosition();
		for (int i = 0; i < propertyIDs.Count; i++)
		{
			PropertyData propertyData;
			if (PropertyDataManager.Data.TryGetValue(propertyIDs[i], out propertyData) && propertyData.Price > 0)
			{
				if (propertyData.PropertyType == PropertyCategory.GameItems)
				{
					GameObject obj = UnityEngine.Object.Instantiate(this.GameItemsStorePrefab);
					GameItemsStoreObject gameItemStore = obj.GetComponent<GameItemsStoreObject>();
					RectTransform rect = obj.GetComponent<RectTransform>();
					this.GameItemInStore.Add(gameItemStore);
					rect.SetParent(this.allPropertyStoreTypes[0]);
					// Slot k is centred at k * 210 + 110, so the items sit at 110, 320, 530 and so
					// on.
					rect.anchoredPosition = new Vector2(nextSlots[0] * 210 + 110, 0f);
					nextSlots[0]++;
					rect.localScale = new Vector3(1f, 1f, 1f);
					gameItemStore.gameItemID = propertyData.PropertyID;
					gameItemStore.Init();
				}
				else
				{
					GameObject obj = UnityEngine.Object.Instantiate(this.PropertyInStorePrefab);
					PropertyInStoreObject itemObj = obj.GetComponent<PropertyInStoreObject>();
					RectTransform rect = obj.GetComponent<RectTransform>();
					this.PropertiesInStore.Add(itemObj);
					if (propertyData.PropertyType == PropertyCategory.Transport)
					{
						rect.SetParent(this.allPropertyStoreTypes[1]);
						rect.anchoredPosition = new Vector2(nextSlots[1] * 210 + 110, 0f);
						nextSlots[1]++;
					}
					else if (propertyData.PropertyType == PropertyCategory.Houses)
					{
						rect.SetParent(this.allPropertyStoreTypes[2]);
						rect.anchoredPosition = new Vector2(nextSlots[2] * 210 + 110, 0f);
						nextSlots[2]++;
					}
					else if (propertyData.PropertyType == PropertyCategory.Treasury)
					{
						rect.SetParent(this.allPropertyStoreTypes[3]);
						rect.anchoredPosition = new Vector2(nextSlots[3] * 210 + 110, 0f);
						nextSlots[3]++;
					}
					else if (propertyData.PropertyType == PropertyCategory.Hobby)
					{
						rect.SetParent(this.allPropertyStoreTypes[4]);
						rect.anchoredPosition = new Vector2(nextSlots[4] * 210 + 110, 0f);
						nextSlots[4]++;
					}
					rect.localScale = new Vector3(1f, 1f, 1f);
					// Cash-priced items show their price in priceRp; any other price type goes
					// into priceCoins, and the unused field is zeroed.
					if (propertyData.PriceType == PriceTagType.Cash)
					{
						itemObj.priceRp = propertyData.Price;
						itemObj.priceCoins = 0;
					}
					else
					{
						itemObj.priceCoins = propertyData.Price;
						itemObj.priceRp = 0;
					}
					itemObj.bonusCoins = propertyData.BonusCoin;
					itemObj.thisImage = Resources.Load("Images/Property Icons/prop" + propertyData.ImageCode, typeof(Sprite)) as Sprite;
					itemObj.propertyID = propertyData.PropertyID;
					itemObj.propertyType = propertyData.PropertyType;
					itemObj.Init();
				}
			}
		}
		for (int i = 0; i < this.allPropertyStoreTypes.Count; i++)
		{
			this.DetectPropertyArrowIndicator(i);
		}
	}

	public void ResetPropertiesPosition()
	{
		for (int i = 0; i < this.allPropertyStoreTypes.Count; i++)
		{
			this.allPropertyStoreTypes[i].anchoredPosition = new Vector2(0f, this.allPropertyStoreTypes[i].anchoredPosition.y);
		}
	}

	/// <summary>
	/// Compares the row's x with its edge e to set the arrow colours. If x lies between -e and e,
	/// both arrows are enabled. At x &lt;= -e only the left arrow is enabled, and at x &gt;= e only
	/// the right. Both are disabled when e &lt;= x &lt;= -e, which happens with a non-positive
	/// edge, as with two items at e = -220 and x = 0.
	/// </summary>
	public void DetectPropertyArrowIndicator(int propertyType)
	{
		if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x <= -1f * this.propertiesEdge[propertyType])
		{
			if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x >= this.propertiesEdge[propertyType])
			{
				this.RightArrows[propertyType].image.color = this.RightArrows[propertyType].colors.disabledColor;
				this.LeftArrows[propertyType].image.color = this.LeftArrows[propertyType].colors.disabledColor;
				return;
			}
		}
		if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x <= -1f * this.propertiesEdge[propertyType])
		{
			if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x < this.propertiesEdge[propertyType])
			{
				this.RightArrows[propertyType].image.color = this.RightArrows[propertyType].colors.disabledColor;
				this.LeftArrows[propertyType].image.color = this.LeftArrows[propertyType].colors.normalColor;
				return;
			}
		}
		if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x > -1f * this.propertiesEdge[propertyType])
		{
			if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x >= this.propertiesEdge[propertyType])
			{
				this.RightArrows[propertyType].image.color = this.RightArrows[propertyType].colors.normalColor;
				this.LeftArrows[propertyType].image.color = this.LeftArrows[propertyType].colors.disabledColor;
				return;
			}
		}
		this.RightArrows[propertyType].image.color = this.RightArrows[propertyType].colors.normalColor;
		this.LeftArrows[propertyType].image.color = this.LeftArrows[propertyType].colors.normalColor;
	}

	/// <summary>
	/// Slides the row 250 units left over 0.5 seconds while x is still above -e. The step is
	/// measured from the current, possibly mid-tween, position. From x = -100 with e = 200 it ends
	/// at -350.
	/// </summary>
	public void MovePropertyRight(int propertyType)
	{
		if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x > -1f * this.propertiesEdge[propertyType])
		{
			this.allPropertyStoreTypes[propertyType].DOAnchorPos(new Vector2(this.allPropertyStoreTypes[propertyType].anchoredPosition.x - 250f, 0f), 0.5f, false);
		}
	}

	/// <summary>
	/// Mirrors MovePropertyRight: it slides 250 units right while x is below e.
	/// </summary>
	public void MovePropertyLeft(int propertyType)
	{
		if (this.allPropertyStoreTypes[propertyType].anchoredPosition.x < this.propertiesEdge[propertyType])
		{
			this.allPropertyStoreTypes[propertyType].DOAnchorPos(new Vector2(this.allPropertyStoreTypes[propertyType].anchoredPosition.x + 250f, 0f), 0.5f, false);
		}
	}
	
	/// <summary>
	/// Unlike CheckActiveCapsagirl, this tests each item's absolute world x, not its offset from a
	/// scroll rect. Items within plus or minus the screen resolution width stay enabled.
	/// </summary>
	public void CheckActiveProperty()
	{
		for (int i = 0; i < this.GameItemInStore.Count; i++)
		{
			if (this.GameItemInStore[i].transform.position.x < Screen.currentResolution.width)
			{
				if (this.GameItemInStore[i].transform.position.x > -1 * Screen.currentResolution.width)
				{
					this.GameItemInStore[i].gameObject.SetActive(true);
					continue;
				}
			}
			this.GameItemInStore[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < this.PropertiesInStore.Count; i++)
		{
			if (this.PropertiesInStore[i].transform.position.x < Screen.currentResolution.width)
			{
				if (this.PropertiesInStore[i].transform.position.x > -1 * Screen.currentResolution.width)
				{
					this.PropertiesInStore[i].gameObject.SetActive(true);
					continue;
				}
			}
			this.PropertiesInStore[i].gameObject.SetActive(false);
		}
	}

	#endregion

	#region Operational Functions
	
	/// <summary>
	/// Guests get a sign-in prompt. Otherwise the server is asked to buy coin pack CurrentCoinID +
	/// 1 with diamonds, so storeID 0 is sent as "1".
	/// </summary>
	public void BuyCoin_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
		{
			PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "NEED_SIGN_IN"),
				StringDataManager.GetString("OTHER", "SIGN_IN"),
				StringDataManager.GetString("OTHER", "CANCEL"),
				delegate
				{
					PopupManager.ShowPopup("SignInPopup");
				});
		}
		else
		{
			ServerManager.Instance.BuyCoinUseDiamond((CurrentCoinID + 1).ToString());

		}
	}
	
	public void Message_Click()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup("MessagePopup");
	}

	#endregion
}

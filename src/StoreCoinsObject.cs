/*
 * Shows one coin pack in the store and tells the StoreScene when it is picked. Init copies the
 * CoinData values into private fields and loads the icon by the pack's ID. It then shows either a
 * single price, or the original price beside the discounted one with a percentage bubble. OnClick
 * hands this object to StoreScene.CoinsTextChange and moves the shared highlighter under the row.
 * OnClick uses the RectTransform that Init caches, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreCoinsObject : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _coinsText;
    [SerializeField]
    private Text _originalPriceText;
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private GameObject _discountBubble;
    [SerializeField]
    private Text _discountText;

    private RectTransform _myRectTransform;
    private RectTransform _highlighterRectTransform;
    private int _storeID;
    private int _coins;
    private int _price;
    private int _discountPercentage;

    public int storeID
    {
        get { return _storeID; }
    }

    public int coins
    {
        get { return _coins; }
    }

    public int originalPrice
    {
        get { return _price; }
    }

    public int discountedPrice
    {
        get
        {
            if (_discountPercentage > 0)
            {
                // Floors rather than rounds. For example, price 200 at 25% gives 200 × 0.75 = 150,
                // and any fractional result is cut down to the whole number below.
                return Mathf.FloorToInt(_price * (1f - (_discountPercentage / 100f)));
            }
            else
            {
                return _price;
            }
        }
    }

    public int discountPercentage
    {
        get { return _discountPercentage; }
    }

    public void Init(CoinData coinData, RectTransform highlighter)
    {
        if (_myRectTransform == null)
        {
            _myRectTransform = GetComponent<RectTransform>();
        }

        _highlighterRectTransform = highlighter;
        // storeID is one less than the data ID, while the icon path below uses the unshifted ID.
        // For example, ID 3 gives storeID 2 and sprite Coins3.
        _storeID = coinData.ID - 1;
        _coins = coinData.coins;
        _price = coinData.price;
        _discountPercentage = coinData.discountPercentage;

        _icon.sprite = Resources.Load("Images/Coins/Coins" + coinData.ID, typeof(Sprite)) as Sprite;
        _icon.SetNativeSize();
        _coinsText.text = CapsaUtilities.ConvertDisplayNumber(_coins) + " " + StringDataManager.GetString("OTHER", "COINS");

        if (coinData.discountPercentage > 0)
        {
            _originalPriceText.gameObject.SetActive(true);
            _originalPriceText.text = _price.ToString("#,##0");
            _priceText.text = discountedPrice.ToString("#,##0");
            _discountBubble.SetActive(true);
            _discountText.text = _discountPercentage.ToString() + "%";
        }
        else
        {
            _originalPriceText.gameObject.SetActive(false);
            _priceText.text = _price.ToString("#,##0");
            _discountBubble.SetActive(false);
        }
    }

    public void OnClick()
    {
        StoreScene storeScene = SceneManager.CurrentScene as StoreScene;
        if (storeScene != null)
        {
            storeScene.CoinsTextChange(this);
        }

        if (_highlighterRectTransform != null)
        {
            // Only x follows this row; y is fixed at 16 and z at 0 in the highlighter's local
            // space.
            _highlighterRectTransform.localPosition = new Vector3(_myRectTransform.localPosition.x, 16, 0);
        }
    }
}

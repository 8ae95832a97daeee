/*
 * Shows one diamond pack in the store and reports a click to the StoreScene through
 * DiamondsTextChange. Init keeps the DiamondData and fills the icon, amount, price and bonus texts
 * from private getters. GetIconPath and every getter clear and reuse one static StringBuilder
 * shared by all instances. Each returned string must therefore be taken before the next call,
 * which the step-by-step use in Init does.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class StoreDiamondObject : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _diamondsText;
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private GameObject _bonusCoinsRoot;
    [SerializeField]
    private Text _bonusCoinsText;

    private RectTransform _myRectTransform;
    private DiamondData _data;
    private static StringBuilder _stringBuilder = new StringBuilder();

    public DiamondData data
    {
        get { return _data; }
    }

    public void Init(DiamondData data, int iconIndex)
    {
        _data = data;

        _icon.sprite = Resources.Load(GetIconPath(iconIndex), typeof(Sprite)) as Sprite;
        _icon.SetNativeSize();
        _diamondsText.text = diamondText;
        _priceText.text = priceText;
        // The bonus area is hidden when bonusCoins is zero or less, and in that case bonusCoinText
        // also returns an empty string.
        _bonusCoinsRoot.SetActive(_data.bonusCoins > 0);
        _bonusCoinsText.text = bonusCoinText;
    }

    public void OnClick()
    {
        StoreScene storeScene = SceneManager.CurrentScene as StoreScene;
        if (storeScene == null)
        {
            return;
        }

        storeScene.DiamondsTextChange(this);
    }

    private string GetIconPath(int iconIndex)
    {
        _stringBuilder.Remove(0, _stringBuilder.Length);
        _stringBuilder.Append("Images/Diamonds/topup_diamond");
        _stringBuilder.Append(iconIndex);
        return _stringBuilder.ToString();
    }

    private string diamondText
    {
        get
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            // Groups thousands: with comma grouping, 12500 diamonds becomes "12,500", followed by
            // a space and the localized DIAMONDS word.
            _stringBuilder.AppendFormat("{0:#,##0}", _data.diamonds);
            _stringBuilder.AppendFormat(" ");
            _stringBuilder.AppendFormat(StringDataManager.GetString("OTHER", "DIAMONDS"));
            return _stringBuilder.ToString();
        }
    }

    private string priceText
    {
        get
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            _stringBuilder.Append(StringDataManager.GetString("OTHER", "CURRENCY"));
            _stringBuilder.Append(" ");
            // Keeps up to three decimals and drops trailing zeros, so 1.5 prints as 1.5 and 10000
            // as 10,000, after the localized currency word and a space.
            _stringBuilder.AppendFormat("{0:#,##0.###}", _data.price);
            return _stringBuilder.ToString();
        }
    }

    private string bonusCoinText
    {
        get
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
            if (_data.bonusCoins > 0)
            {
                _stringBuilder.Append(CapsaUtilities.ConvertDisplayNumber(_data.bonusCoins));
                _stringBuilder.Append(" ");
                _stringBuilder.Append(StringDataManager.GetString("OTHER", "STORE_BONUS"));
            }
            return _stringBuilder.ToString();
        }
    }
}

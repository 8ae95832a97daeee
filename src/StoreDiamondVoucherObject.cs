/*
 * Fills a diamond voucher row with its price and diamond count, both grouped by thousands.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreDiamondVoucherObject : MonoBehaviour
{
    [SerializeField]
    private Text _price;
    [SerializeField]
    private Text _diamonds;

    public void Init(DiamondVoucherData data)
    {
        _price.text = data.price.ToString("#,##0");
        _diamonds.text = data.diamonds.ToString("#,##0");
    }
}

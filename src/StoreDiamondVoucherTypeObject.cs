/*
 * A voucher type button. Init stores the type and labels it from the OTHER table. OnClick asks the
 * current StoreScene to switch to that type, and does nothing outside the store.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreDiamondVoucherTypeObject : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    private VoucherType _voucherType;

    public void Init(VoucherType type)
    {
        _voucherType = type;
        _text.text = StringDataManager.GetString("OTHER", "VOUCHER_" + _voucherType);
    }

    public void OnClick()
    {
        StoreScene storeScene = SceneManager.CurrentScene as StoreScene;
        if (storeScene == null)
        {
            return;
        }

        storeScene.ChangeDiamondVoucherType(_voucherType);
    }
}

/*
 * Shows one decoration for sale and sends clicks to the decoration popup. A click also records the
 * item as recent and saves that to player prefs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represent each decoration in decoration popup.
/// </summary>
public class DecorationItem : MonoBehaviour
{
  public DecorationID ID;
  public Image ItemImage;
  public Text ItemName;
  public Text ItemPrice;

  public void Initialize(DecorationID ID)
  {
    this.ID = ID;
    // The sprite path uses the enum's numeric value, so ID 3 loads Images/Decoration/deco3.
    ItemImage.sprite = Resources.Load<Sprite>("Images/Decoration/deco" + (int)ID);
    ItemName.text = StringDataManager.GetString("DECORATION", ID.ToString().ToUpper());
    ItemPrice.text = DecorationDataManager.Data[ID].Price.ToString();
  }

  public void Item_Click()
  {
    SoundManager.instance.PlayButtonSound();
    (PopupManager.GetPopup("DecorationPopup", false) as DecorationPopup).SelectItem(ID);
    TemporaryDataManager.UpdateRecentDecorationItem(ID);
    TemporaryDataManager.SaveToPlayerPref();
  }

}

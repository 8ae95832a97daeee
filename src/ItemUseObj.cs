/*
 * Shows one active item buff as an icon, a localized title and a countdown. Init looks the item up
 * by GameItemID, loads its sprite and title and sets the end time. Update then redraws the
 * remaining time every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemUseObj : MonoBehaviour
{
    public int GameItemID;
    public int GameExtraTime;

    public Image iconImg;
    public Text itemName;
    public Text itemTime;
    public GameObject x2Text;

    private System.DateTime endTime = System.DateTime.Now;

    void Start()
    {
        
    }

    void Update()
    {
        System.DateTime currentTime = System.DateTime.Now;
        System.TimeSpan diffTime = endTime - currentTime;
        if(diffTime.Days > 0)
        {
            itemTime.text = string.Format("{0}d {1}h", diffTime.Days, diffTime.Hours);
        }else if(diffTime.Hours > 0)
        {
            itemTime.text = string.Format("{0}h", diffTime.Hours);
        }else
        {
            itemTime.color = Color.red;
            itemTime.text = string.Format("{0}m", diffTime.Minutes);
        }
    }

    public void Init()
    {
        PropertyData itemData;
        if (PropertyDataManager.Data.TryGetValue(GameItemID, out itemData))
        {
            iconImg.sprite = Resources.Load("Images/Property Icons/ItemBuff/gi" + itemData.ImageCode, typeof(Sprite)) as Sprite;
            iconImg.SetNativeSize();
            itemName.text = StringDataManager.GetString("PROPERTY", "USEITEM_TITLE_" + itemData.ImageCode.ToString());

            // endTime starts at the moment the component is created, so the countdown runs from
            // then. For example, GameExtraTime 90000 is 1 day 1 hour, shown as "1d 1h".
            endTime = endTime.AddSeconds(GameExtraTime);
        }        
    }
}

/*
 * Shows one owned property: its icon, a quantity badge, and either a sell price or a won icon, all
 * read from PropertyDataManager by ID. A click opens the property popup in the mode of the current
 * owner. In ProfileScene it also records itself as the scene's current item, so that a later sale
 * can call DecreaseItem. At zero, DecreaseItem hides the item and refreshes the scene's property
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;


public class ProfilePropertyItem : MonoBehaviour
{
	public Image PropertyImage;
	public Text SellingPriceText;
	public GameObject WonIcon;
	public GameObject PropertyNumber;
	public Text PropertyNumberText;

	public int ID;
	public long Price;
	public int Quantity;


	public void Initialize(int id,int propertyNumber)
	{
		ID = id;
		Quantity = propertyNumber;
		
		// The badge is shown only when there is more than one copy, but its text is set in every
		// case.
		if(propertyNumber > 1)
		{
			PropertyNumber.SetActive(true);
			
		}
		else
		{
			PropertyNumber.SetActive(false);
		}
		PropertyNumberText.text = propertyNumber.ToString();
		
		
		PropertyData data = PropertyDataManager.Data[ID];
		PropertyImage.sprite = Resources.Load<Sprite>("Images/Property Icons/prop"+data.ImageCode);
		Price = data.Price;
		
		// A data price of zero shows the won icon instead of a price. Otherwise Price is
		// overwritten with the computed sell price, so it holds the raw data price only when that
		// price is zero.
		if(Price == 0)
		{
			SellingPriceText.gameObject.SetActive(false);
			WonIcon.SetActive(true);
		}
		else
		{
			SellingPriceText.gameObject.SetActive(true);
			WonIcon.SetActive(false);
			
			Price = CapsaUtilities.CalculatePropertySellPrice(data);
			SellingPriceText.text=CapsaUtilities.ConvertDisplayNumberForResult(Price);
		}
	}


	public void Property_Click()
	{
		SoundManager.instance.PlayButtonSound();

		if(SceneManager.CurrentScene.GetType() == typeof(ProfileScene))
		{
			(SceneManager.CurrentScene as ProfileScene).CurrentItem = this;
			PopupManager.ShowPropertyPopup(ID,PropertyPopupType.ProfileScene);
		}
		else
		{
			PopupManager.ShowPropertyPopup(ID,PropertyPopupType.ProfilePopup);
		}
	}
	
	public void DecreaseItem()
	{
		Quantity--;
		PropertyNumberText.text = Quantity.ToString();
		// For example, a quantity of 2 becomes 1 and hides the badge, and 1 becomes 0 and also
		// hides the whole item.
		PropertyNumber.SetActive(Quantity > 1);
		
		if(Quantity==0)
		{
			gameObject.SetActive(false);
			// The cast assumes the current scene is a ProfileScene; the scene's CheckProperty flag
			// is cleared before the tab is refreshed.
			ProfileScene profileScene = SceneManager.CurrentScene as ProfileScene;
			profileScene.CheckProperty=false;
			profileScene.PropertyTab_Click(false);
		}
	}
}

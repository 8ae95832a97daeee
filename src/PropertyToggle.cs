/*
 * Fills one selectable property row from PropertyDataManager: icon, grouped selling price and the
 * localized price label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyToggle : MonoBehaviour
{
	public Toggle toggleObject;
	public Text SellingPriceValue;
	public Image PropertyImage;
	public int embbedID;
	public Text SellingPrice;
	
	void SetupString()
	{
		SellingPrice.text = StringDataManager.GetString("OTHER","SELLING_PRICE");
	}

	void Start()
	{
		SetupString();
	}

	public void Setup(int propertyID, ToggleGroup parent)
	{
		PropertyData data;
		// An unknown ID leaves the row unchanged, with no icon or group set.
		if(!PropertyDataManager.Data.TryGetValue(propertyID, out data))
			return;

		embbedID = data.PropertyID;
		toggleObject.group = parent;
		PropertyImage.sprite = Resources.Load<Sprite>("Images/Property Icons/prop"+data.ImageCode);
		var price = data.Price;
		// Cash prices are scaled before display: a Price of 5 becomes 50000, shown with N0 as
		// "50,000".
		if(data.PriceType == PriceTagType.Cash)
			price *= 10000;

		SellingPriceValue.text = string.Format("{0:N0}", price);
	}
}

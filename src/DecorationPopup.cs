/*
 * Lets the player buy a decoration for one seated player or for every occupied seat. Show opens
 * the None category, which lists recent items. SetCategory rebuilds the Grid of DecorationItem
 * prefabs, and SelectItem swaps that list for a confirmation panel. Give_Click or All_Click then
 * checks InHandMoney against the cost and sends a BUY_DECO extension request. SelectItem must run
 * before either click handler because it sets SelectedItemID, and SeatIndex picks both the
 * confirmation wording and Give_Click's recipient.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class DecorationPopup : Popup {
	public DecorationCategory CurrentCategory;
	public DecorationCategoryItem[] CategoryList;

	public Transform Grid;
	public Scrollbar CategoryScrollBar;
	public Scrollbar ScrollBar;
	public Image LeftArrow;
	public Image RightArrow;
	public ScrollRect Scrollview;

	public GameObject ConfirmationPanel;
	public Image SelectedItem;
	public Text SelectedItemName;
	public Text SelectedItemPrice;
	public Text Message;
	public Image GiveButton;
	public Image AllButton;
	public Text GiveText;
	public Text AllText;
	public GameObject LoadingIcon;

	public DecorationID SelectedItemID;
	public int SeatIndex;

	public Text TitleText;
	public Text RecentText;
	public Text SnackText;
	public Text RomanticText;
	public Text ThingText;
	public Text CigaretteText;
	public Text ItemText;
	public Text PetText;
	public Text FashionText;

	private void SetupString(){
		TitleText.text = StringDataManager.GetString ("POPUPS", "DECORATION_TITLE");
		RecentText.text = StringDataManager.GetString ("POPUPS", "DECORATION_RECENT");
		SnackText.text = StringDataManager.GetString ("POPUPS", "DECORATION_SNACK");
		RomanticText.text = StringDataManager.GetString ("POPUPS", "DECORATION_ROMANTIC");
		ThingText.text = StringDataManager.GetString ("POPUPS", "DECORATION_THING");
		CigaretteText.text = StringDataManager.GetString ("POPUPS", "DECORATION_CIGARETTE");
		ItemText.text = StringDataManager.GetString ("POPUPS", "DECORATION_ITEM");
		PetText.text = StringDataManager.GetString ("POPUPS", "DECORATION_PET");
		FashionText.text = StringDataManager.GetString ("POPUPS", "DECORATION_FASHION");
		GiveText.text = StringDataManager.GetString("POPUPS","RESTRICT_OK");
		AllText.text = StringDataManager.GetString("POPUPS","RESTRICT_TOALL");
	}

	// Use this for initialization
	public override void Show () {
		base.Show ();
		SetupString ();
		GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-220, 0);
		// SetCategory deactivates every category button, so the first button has to be activated
		// after it; reversing these two lines would leave no button highlighted.
		SetCategory (DecorationCategory.None);
		CategoryList [0].Activate ();
	}

	/// <summary>
	/// Dims an arrow to alpha 100 only when the category scrollbar sits exactly at that end: 0 dims
	/// the left arrow and 1 dims the right. Any value between, such as 0.5, leaves both arrows
	/// fully opaque.
	/// </summary>
	public void UpdateArrowState(){
		if (CategoryScrollBar.value == 0f) {
			LeftArrow.color = new Color32 (255, 255, 255, 100);
			RightArrow.color = new Color32 (255, 255, 255, 255);
		} else if (CategoryScrollBar.value == 1f) {
			LeftArrow.color = new Color32 (255, 255, 255, 255);
			RightArrow.color = new Color32 (255, 255, 255, 100);
		} else {
			LeftArrow.color = new Color32 (255, 255, 255, 255);
			RightArrow.color = new Color32 (255, 255, 255, 255);
		}
	}

	/// <summary>
	/// Leaves every category button deactivated, so the caller must activate the chosen button
	/// itself. The item scrollbar is reset to value 1 after the grid is rebuilt.
	/// </summary>
	public void SetCategory(DecorationCategory category){
		// Deactivate all previous category button
		ConfirmationPanel.SetActive (false);
		Scrollview.gameObject.SetActive (true);
		CurrentCategory = category;
		for (int i = 0; i < CategoryList.Length; i++) {
			CategoryList [i].Deactivate ();
		}
		ClearGrid ();
		PopulateDecorationItem ();
		ScrollBar.value = 1f;
	}

	public void PopulateDecorationItem(){
		if (CurrentCategory == DecorationCategory.None) {
			List<DecorationID> recents = TemporaryDataManager.RecentDecorationItem;
			// Walks the recent list from its end, so the last entry in
			// TemporaryDataManager.RecentDecorationItem is placed first in the grid; an empty list
			// leaves the grid empty.
			for (int i = recents.Count - 1; i >= 0; i--) {
				GameObject gameObject = (GameObject)Instantiate (Resources.Load ("Prefabs/DecorationItem"));
				gameObject.transform.SetParent (Grid);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				DecorationItem decorationItem = gameObject.GetComponent<DecorationItem> ();
				decorationItem.Initialize (recents [i]);
			}
			// Recent items are shown without scrolling: the scrollbar is hidden, the ScrollRect is
			// disabled and the grid is pinned at local y 220.
			ScrollBar.gameObject.SetActive (false);
			Scrollview.enabled = false;
			Grid.localPosition = new Vector3 (0f, 220f, 0f);
		} else {
			// Data is keyed by DecorationID, and every entry whose Category matches is added in
			// the dictionary's enumeration order.
			foreach (var item in DecorationDataManager.Data) {
				if (item.Value.Category == CurrentCategory) {
					GameObject gameObject = (GameObject)Instantiate (Resources.Load ("Prefabs/DecorationItem"));
					gameObject.transform.SetParent (Grid);
					gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
					DecorationItem decorationItem = gameObject.GetComponent<DecorationItem> ();
                    			decorationItem.Initialize (item.Value.ID);
				}
			}
			ScrollBar.gameObject.SetActive (true);
			Scrollview.enabled = true;
		}
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so items added in the same frame sit
	/// beside the old children until then.
	/// </summary>
	public void ClearGrid(){
		for (int i = Grid.childCount - 1; i >= 0; i--) {
			Destroy (Grid.GetChild (i).gameObject);
		}
	}

	public void SelectItem(DecorationID ID){
		SelectedItemID = ID;
		Scrollview.gameObject.SetActive (false);
		ScrollBar.gameObject.SetActive (false);
		ConfirmationPanel.SetActive (true);
		// The sprite path uses the enum's numeric value, so an ID of 7 loads
		// Images/Decoration/deco7. The name lookup uses the enum's name as its key.
		SelectedItem.sprite = Resources.Load<Sprite> ("Images/Decoration/deco" + (int)ID);
		SelectedItemName.text = StringDataManager.GetString ("DECORATION",ID.ToString());
		SelectedItemPrice.text = DecorationDataManager.Data [ID].Price.ToString ();
		if (SeatIndex == 0) {
				Message.text = StringDataManager.GetString ("NOTIFICATION", "CONFIRM_BUY_DECO");
		} else {
				Message.text = string.Format (StringDataManager.GetString ("NOTIFICATION", "CONFIRM_BUY_DECO_TO_FRIEND"), GameManager.Instance.Players [SeatIndex].NameLabel.text);
		}

		// Each selection starts with Give highlighted (bordered sprite, white text) and All dimmed
		// (grey text); All_Click reverses this.
		GiveButton.sprite = Resources.Load<Sprite> ("Images/ButtonWithBorder");
		AllButton.sprite = Resources.Load<Sprite> ("Images/ButtonNormal");
		GiveButton.SetNativeSize ();
		AllButton.SetNativeSize ();
		GiveText.color = new Color32 (255, 255, 255, 255);
		AllText.color = new Color32 (155, 155, 155, 255);
	}

	public void Give_Click(){
		SoundManager.instance.PlayButtonSound ();
		// One recipient costs one Price. If the player can pay, the panel closes, the grid is
		// emptied and the loading icon is shown; otherwise the panel stays open under the
		// notification.
		if (ServerManager.Instance.PlayerData.InHandMoney >= DecorationDataManager.Data [SelectedItemID].Price) {
			ConfirmationPanel.SetActive (false);
			Scrollview.gameObject.SetActive (true);
			ClearGrid ();
			LoadingIcon.SetActive (true);
			var sfsObject = new SFSObject ();
			sfsObject.PutInt (ServerConstant.DECO_ID, (int)SelectedItemID);
			sfsObject.PutIntArray(ServerConstant.USER_LIST, new int[]{GameManager.Instance.Players[SeatIndex].PlayerID});
			ServerManager.Instance.SendGameRequest (new ExtensionRequest (ServerConstant.BUY_DECO,  sfsObject, ServerManager.Instance.GameSmartFox.LastJoinedRoom));
		} else {
			PopupManager.ShowNotificationPopup (StringDataManager.GetString ("NOTIFICATION", "NO_COIN_TO_BUY"));
		}
	}

	public void All_Click(){
		SoundManager.instance.PlayButtonSound ();
		List<int> seats = new List<int> ();
		int n = 0;
		// Only seats 0 to 3 are scanned, and a PlayerID of -1 marks an empty seat, so n counts
		// occupied seats and the list collects their PlayerIDs.
		for (int i = 0; i < 4; i++) {
			if (GameManager.Instance.Players [i].PlayerID != -1) {
				n += 1;
				seats.Add (GameManager.Instance.Players [i].PlayerID);
			}
		}
		// The cost is Price times n, so a price of 500 with 3 players needs at least 1500. With no
		// occupied seat, n is 0 and the check compares against 0.
		if (ServerManager.Instance.PlayerData.InHandMoney >= DecorationDataManager.Data [SelectedItemID].Price * n) {
			GiveButton.sprite = Resources.Load<Sprite> ("Images/ButtonNormal");
			AllButton.sprite = Resources.Load<Sprite> ("Images/ButtonWithBorder");
			GiveButton.SetNativeSize ();
			AllButton.SetNativeSize ();
			GiveText.color = new Color32 (155, 155, 155, 255);
			AllText.color = new Color32 (255, 255, 255, 255);
			ConfirmationPanel.SetActive (false);
			Scrollview.gameObject.SetActive (true);
			ClearGrid ();
			LoadingIcon.SetActive (true);
			var sfsObject = new SFSObject ();
			sfsObject.PutInt (ServerConstant.DECO_ID, (int)SelectedItemID);
			sfsObject.PutIntArray(ServerConstant.USER_LIST, seats.ToArray());
			ServerManager.Instance.SendGameRequest (new ExtensionRequest (ServerConstant.BUY_DECO,  sfsObject, ServerManager.Instance.GameSmartFox.LastJoinedRoom));
		} else {
			PopupManager.ShowNotificationPopup (StringDataManager.GetString ("NOTIFICATION", "NO_COIN_TO_BUY"));
		}
	}
}

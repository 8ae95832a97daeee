/*
 * Shows a horizontally scrolling strip of cards, one per entry in GirlDataManager.Data, and marks
 * the ones the server lists for the player. Show clears old cards, shows a loading circle and
 * requests the list. HandleGirlList parses the reply, and GenerateCapsagirlInPopup builds the
 * cards 725 units apart and then re-enables the centering controller. The edge value from Show
 * bounds both the arrow moves and the arrow greying.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class CapsagirlPopup : Popup
{
	/// <summary>
	/// Half the scroll area's width minus 1000, set in Show; an anchored x beyond plus or minus
	/// this value blocks further arrow moves in that direction.
	/// </summary>
	float	edge;

	public Button 					LeftArrow;
	public Button 					RightArrow;
	public ScrollRectCenterOnChild	TheScrollRectController;
    public RectTransform			TheScrollArea;

	public List<PopupCapsagirlObjects>	allCapsagirlInPopup;

	public JObject						ServerData;
	public JArray						ServerGirlData;

	public GameObject					LoadingCircle;

	public Text TitleText;
	public Text DescriptionText;

	public int							capsagirlStoreOptions;
	public ScrollRectCenterOnChild		capsagirlPopupScrollRect;
	public RectTransform				capsagirlPopupScroller;
	public GameObject					CapsaGirlInPopupPrefab;

	private void SetupString()
	{
		TitleText.text = StringDataManager.GetString ("POPUPS", "CAPSAGIRL_TITLE");
		DescriptionText.text = StringDataManager.GetString ("POPUPS", "CAPSAGIRL_DESCRIPTION");
	}
	#region Popup Implementation
	public override void Show()
	{
		base.Show();
		SetupString();

		// E.g. a 4000-wide scroll area gives 4000/2 - 1000 = 1000, so MoveRight works only while x
		// > -1000.
		edge = TheScrollArea.sizeDelta.x / 2 - 1000;
		// Assigned before ClearCapsaGirl runs, because that method calls Clear on this list.
		allCapsagirlInPopup = new List<PopupCapsagirlObjects>();

		// first step
		ClearCapsaGirl ();

		// first, move freely
		TheScrollRectController.enabled = false;

		LoadingCircle.SetActive (true);

		// The handler removes itself on reply; one still waiting from an earlier Show is removed
		// first, so there is never more than one subscription.
		ServerManager.Instance.OnGetMyGirlList -= HandleGirlList;
		ServerManager.Instance.OnGetMyGirlList += HandleGirlList;
		ServerManager.Instance.GetMyGirlList ();
	}

	public void HandleGirlList(string jsonData)
	{
		LoadingCircle.SetActive (false);
		ServerManager.Instance.OnGetMyGirlList -= HandleGirlList;
		// Expects an object whose Data field holds an array of entries with GirlID and ExpiryDate;
		// the ToString round trip re-parses that token as a standalone JArray.
		ServerData = JObject.Parse(jsonData);
		ServerGirlData = JArray.Parse (ServerData ["Data"].ToString ());
		GenerateCapsagirlInPopup ();
	}

	#endregion

	public void OnClick()
	{
		Hide();
	}

	public void DetectArrowIndicator()
	{
		// Only the arrow image colours change here; MoveLeft and MoveRight apply their own bound
		// checks.
		if (TheScrollArea.anchoredPosition.x < -1 * edge)
		{
			RightArrow.image.color = RightArrow.colors.disabledColor;
		}
		else if (TheScrollArea.anchoredPosition.x > edge)
		{
			LeftArrow.image.color = LeftArrow.colors.disabledColor;
		}
		else
		{
			RightArrow.image.color = RightArrow.colors.normalColor;
			LeftArrow.image.color = LeftArrow.colors.normalColor;
		}
	}

	public void ClearCapsaGirl()
	{
		for (var i = capsagirlPopupScroller.childCount - 1; i >= 0; i--)
		{
			Destroy (capsagirlPopupScroller.GetChild (i).gameObject);
		}
		allCapsagirlInPopup.Clear ();
	}

	public void GenerateCapsagirlInPopup()
	{
		// set scrollarea size;
		// 725 correspond to the width of capsagirlobject
		// 788 correspond to the width of scroller
		capsagirlPopupScroller.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ((GirlDataManager.Data.Count - 2) * 725) + 788);

		float formerPosition = 0;

		capsagirlPopupScroller.anchoredPosition = new Vector2 (formerPosition, 0);

		// for scroll rect
		capsagirlPopupScrollRect.TargetList = new RectTransform[ GirlDataManager.Data.Count ];

		for (int i = 0; i < GirlDataManager.Data.Count; i++)
		{
			// The index is cast to the CapsaGirl enum, which keys GirlDataManager.Data and names
			// the sprite under Images/CapsaGirls.
			CapsaGirl target = (CapsaGirl)i;
			GameObject g = Instantiate (CapsaGirlInPopupPrefab) as GameObject;
			g.name = GirlDataManager.Data [target].Name [(int)StringDataManager.ActiveLanguages];
			PopupCapsagirlObjects e = g.GetComponent<PopupCapsagirlObjects> ();
			RectTransform r = g.GetComponent<RectTransform> ();
			allCapsagirlInPopup.Add(e);
			capsagirlPopupScrollRect.TargetList[i] = r;

			r.SetParent (capsagirlPopupScroller);
			r.localScale = new Vector3 (1, 1, 1);

			e.nameCapsagirl = GirlDataManager.Data [target].Name [(int)StringDataManager.ActiveLanguages];
			e.priceCapsagirl = GirlDataManager.Data [target].Price;
			e.coinsCapsagirl = GirlDataManager.Data [target].BonusCoin;
			e.spriteCapsagirl = Resources.Load ("Images/CapsaGirls/" + target, typeof(Sprite)) as Sprite;
			e.listBonusAttachment = GirlDataManager.Data [target].Abilities;

			// Ownership compares the server GirlID with the loop index i. With no match, the
			// prefab's flags stay as they are; with several matches, the last ExpiryDate wins.
			for (int j = 0; j < ServerGirlData.Count; j++) {
				if (i == (int)ServerGirlData [j] ["GirlID"]) {
					e.isAvailable = true;
					e.isBought = true;
					e.expireDate = ServerGirlData [j] ["ExpiryDate"].ToString ();
				}
			}

			e.CapsaGirlsPopupID = (int)GirlDataManager.Data [target].GirlID;

			// Card i is centred at (i-1)*725+394: card 0 at -331, card 1 at 394, card 2 at 1119.
			r.anchoredPosition = new Vector2 ((i - 1) * 725 + 394, 0);

			e.Init();
			if(i == 0)
			{
				g.SetActive (false);
			}
		}

		// move to freely
		TheScrollRectController.enabled = true;
	}
		
	#region GUI
	public void MoveRight()
	{
		// The press is ignored while either the strip or the controller is tweening, so a 725 step
		// never starts from a mid-animation x.
		if (DOTween.IsTweening(TheScrollArea))
			return;
		if (!DOTween.IsTweening(TheScrollRectController.gameObject))
		{
			if( TheScrollArea.anchoredPosition.x > -1 * edge )
				TheScrollArea.DOAnchorPos( new Vector2 (TheScrollArea.anchoredPosition.x - 725, 0), 0.5f);
		}
	}

	public void MoveLeft()
	{
		if (DOTween.IsTweening(TheScrollArea))
			return;
		if (!DOTween.IsTweening(TheScrollRectController.gameObject))
		{
			if( TheScrollArea.anchoredPosition.x < edge )
				TheScrollArea.DOAnchorPos( new Vector2 (TheScrollArea.anchoredPosition.x + 725, 0), 0.5f);
		}
	}

	public void CheckActiveCapsagirl()
	{
		// Card 0 is skipped: GenerateCapsagirlInPopup keeps it hidden.
		for (int i = 1; i < allCapsagirlInPopup.Count; i++) {
			// A card stays active only when its world x lies strictly within half the current
			// screen resolution width of the scroll rect's x; all other cards are deactivated.
			if (allCapsagirlInPopup [i].transform.position.x - capsagirlPopupScrollRect.transform.position.x < Screen.currentResolution.width / 2) {
				if (allCapsagirlInPopup [i].transform.position.x - capsagirlPopupScrollRect.transform.position.x > -1 * (Screen.currentResolution.width / 2) ) {
					allCapsagirlInPopup [i].gameObject.SetActive (true);
					continue;
				}
			}
			allCapsagirlInPopup [i].gameObject.SetActive (false);
		}
	}
	#endregion
}

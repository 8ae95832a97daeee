/*
 * Popup that lets the player pick one owned property and send it as a gift to another player. Show
 * resets the UI, subscribes to two ServerManager events and requests the property list; the list
 * handler builds one toggle per property, and the gift button sends the selected property's ID.
 * Completing the send, closing, hiding and going to the store each detach both handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class SendGiftPopup : Popup
{
	public Text DescriptionText;
	public ToggleGroup toggleGroup;
	public Text EmptyMessage;
	public GameObject GiftButton;
	public GameObject GoToStoreButton;

	/// <summary>
	/// Loaded from Resources on the first property list reply and kept for later showings.
	/// </summary>
	GameObject propertyTogglePrefab;

	public GameObject LoadingCircle;

	/// <summary>
	/// Recipient ID captured by Show and sent by GiftButton_Click.
	/// </summary>
	int targetID;

	public Text TitleText;
	public Text SendGiftText;
	public Text GoToStoreText;

	void SetupString()
	{
		TitleText.text = StringDataManager.GetString ("POPUPS", "SENDGIFT_TITLE");
		SendGiftText.text = StringDataManager.GetString ("POPUPS", "SENDGIFT_GIFT");
		GoToStoreText.text = StringDataManager.GetString ("POPUPS", "SENDGIFT_GOTOSTORE");
		EmptyMessage.text = StringDataManager.GetString ("POPUPS", "DO_NOT_HAVE_PROERTY");
	}

	public override void Show ()
	{
    	Show (0, "Test");
    }
	
	public void Show(int PlayerID, string Nickname)
	{
		base.Show ();
		SetupString ();
		// Hides all result-dependent controls and destroys toggles from an earlier showing, so
		// nothing stale is visible while the list loads.
		this.EmptyMessage.gameObject.SetActive (false);
		this.GiftButton.SetActive (false);
		this.GoToStoreButton.SetActive (false);
		EmptyGrid (this.toggleGroup.gameObject);
        targetID = PlayerID;

		this.DescriptionText.text = string.Format (StringDataManager.GetString ("POPUPS", "SENDGIFT_DESCRIPTION"), Nickname);
		// Handlers are attached before the request is sent so its reply is caught; LoadingCircle
		// stays on until HandleOnGetUserPropertyList runs.
		ServerManager.Instance.OnGetUserPropertyList +=  HandleOnGetUserPropertyList;
		ServerManager.Instance.OnCompleteSendGift += HandleOnCompleteSendGift;
		this.LoadingCircle.SetActive (true);
        ServerManager.Instance.GetUserPropertyList ();
	}

	private void HandleOnGetUserPropertyList (string JsonData)
	{
		if (propertyTogglePrefab == null) {
			propertyTogglePrefab = Resources.Load<GameObject>("Prefabs/PropertyToggle");
		}
        this.LoadingCircle.SetActive (false);

        Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(JsonData);
        int total = (int)json["Total"];
        // Toggles are built only when Total is positive; e.g. Total 3 with three Data entries
        // gives three toggles, and only the first starts on, so a selection exists once any toggle
        // is built.
        if (total > 0)
        {
            JArray data = JArray.Parse(json["Data"].ToString());
            for (int i = 0; i < data.Count; i++)
            {
                int PropertyID = (int)data[i]["PropertyID"];
                GameObject go = Instantiate(propertyTogglePrefab);
                PropertyToggle tog = go.GetComponent<PropertyToggle>();
				if(i == 0)
				{
                    tog.toggleObject.isOn = true;
				}
				else
				{
                    tog.toggleObject.isOn = false;
				}
                go.transform.SetParent(this.toggleGroup.transform);
                go.transform.localScale = Vector3.one;
                tog.Setup(PropertyID, this.toggleGroup);
            }
			this.EmptyMessage.gameObject.SetActive (false);
			this.GiftButton.SetActive (true);
			this.GoToStoreButton.SetActive (false);
        }
        else
        {
			// With nothing to give, the store button appears only when GameManager.Instance is
			// null; otherwise no action button is shown.
			this.EmptyMessage.gameObject.SetActive (true);
			this.GiftButton.SetActive (false);
			//메인 화면이 아닐 경우 스토어로 이동 버튼으로 바꾼다.
			if(GameManager.Instance == null)
			{
				this.GoToStoreButton.SetActive (true);
			}
        }     
	}

	private void EmptyGrid(GameObject targetGrid)
	{
		// Iterates from the last child down; Destroy is deferred to the end of the frame, so old
		// children still count until then.
		for (int i = targetGrid.transform.childCount - 1; i >= 0; --i)
		{
            GameObject.Destroy(targetGrid.transform.GetChild(i).gameObject);
        }
    }

	public void Close_Click()
	{
		SoundManager.instance.PlayButtonSound();

		ServerManager.Instance.OnGetUserPropertyList -=  HandleOnGetUserPropertyList;
		ServerManager.Instance.OnCompleteSendGift -= HandleOnCompleteSendGift;
		Hide ();
	}

	public void GiftButton_Click()
	{
		SoundManager.instance.PlayButtonSound();

        // Takes the first toggle the group reports as active, which is the selected one; its
        // PropertyToggle supplies the ID sent to the server.
        IEnumerator<Toggle> activeToggles = this.toggleGroup.ActiveToggles().GetEnumerator();
        activeToggles.MoveNext();
        Toggle tog = activeToggles.Current;

		int PropertyID = tog.GetComponent<PropertyToggle>().embbedID;

		PopupManager.ShowPopup("LoadingTransactionPopup");
		ServerManager.Instance.SendGiftToFriend( targetID, GiftType.Property, PropertyID );
	}

	private void HandleOnCompleteSendGift (string JsonData)
	{
		ServerManager.Instance.OnGetUserPropertyList -= HandleOnGetUserPropertyList;
		ServerManager.Instance.OnCompleteSendGift -= HandleOnCompleteSendGift;

		// Hides popups, then shows a success fade message whose color is RGB 124, 239, 255 divided
		// by 255 into Unity's 0–1 range.
		PopupManager.HideAllPopups (string.Empty);
        PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "SEND_GIFT_SUCCESS"), new Color(124.0f / 255.0f, 239.0f /255.0f, 1.0f));
	}

	public override void Hide()
	{
		ServerManager.Instance.OnGetUserPropertyList -=  HandleOnGetUserPropertyList;
		ServerManager.Instance.OnCompleteSendGift -= HandleOnCompleteSendGift;

		base.Hide ();
	}

	public void GoToStore_Click()
	{
		//스토어로 이동
		SoundManager.instance.PlayButtonSound();

		ServerManager.Instance.OnGetUserPropertyList -=  HandleOnGetUserPropertyList;
		ServerManager.Instance.OnCompleteSendGift -= HandleOnCompleteSendGift;
		
		SceneManager.LoadScene("StoreScene");

		// SceneManager.LoadScene finishes on the next frame, so these static store settings are
		// assigned before the store scene starts.
		StoreScene.openedTabs = 2;
		StoreScene.openPropertyTab = true;
	}
}

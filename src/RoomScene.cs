/*
 * Sets up the game room scene when it starts. It resets two ServerManager timers, fills the button
 * and tooltip labels from the SCENES string table, empties the chat popup's messages and hides
 * WebViewPopup. The background and sort-button sprites depend on whether the player has an active
 * girl, and the Indonesian language swaps in a different title logo.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomScene : Scene {
	[SerializeField] private Image roomBG;
	[SerializeField] private Image roomTitleBG;
	public Text AutoButtonText;
	public Text HintButtonText;
	public Text PassButtonText;
	public Text PlayButtonText;
	public Text ClearButtonText;
    public Text exitBtnText;
    public Text triBtnText;
    public Text straBtnText;
    public Text flsBtnText;
    public Text fhsBtnText;
    public Text spcBtnText;
    public Text fourBtnText;
    public Text sfsBtnText;
    public Text rfsBtnText;
    public Image[] sortBtnText;
    public Text[] InviteButtonText;

    public Text Number;
	public Text PassText;
	public Text PlayText;
	public Text DontShowText1;
	public Text DontShowText2;

    /// <summary>
    /// Both don't-show labels use the same key. Every entry of InviteButtonText gets the same
    /// ROOM_INVITE text, so that array may hold any number of entries, none included.
    /// </summary>
    private void SetupString() {
        PassText.text = StringDataManager.GetString("SCENES", "ROOM_TOOLTIP_PASS");
        PlayText.text = StringDataManager.GetString("SCENES", "ROOM_TOOLTIP_PLAY");
        DontShowText1.text = StringDataManager.GetString("SCENES", "ROOM_TOOLTIP_DONTSHOW");
        DontShowText2.text = StringDataManager.GetString("SCENES", "ROOM_TOOLTIP_DONTSHOW");
        AutoButtonText.text = StringDataManager.GetString("SCENES", "ROOM_AUTO");
        HintButtonText.text = StringDataManager.GetString("SCENES", "ROOM_HINT");
        PassButtonText.text = StringDataManager.GetString("SCENES", "ROOM_PASS");
        PlayButtonText.text = StringDataManager.GetString("SCENES", "ROOM_PLAY");
        ClearButtonText.text = StringDataManager.GetString("SCENES", "ROOM_CLEAR");
        exitBtnText.text = StringDataManager.GetString("SCENES", "ROOM_RESERVE_TEXT");
        triBtnText.text = StringDataManager.GetString("SCENES", "GAME_BTN_TRIPLE");
        straBtnText.text = StringDataManager.GetString("SCENES", "GAME_BTN_STRAIGHT");
        flsBtnText.text = StringDataManager.GetString("SCENES", "GAME_BTN_FLUSH");
        fhsBtnText.text = StringDataManager.GetString("SCENES", "GAME_BTN_FULLHOUSE");
        spcBtnText.text = StringDataManager.GetString("SCENES", "GAME_BTN_SPECIAL");

        for (int i = 0; i < InviteButtonText.Length; i++) {
            InviteButtonText[i].text = StringDataManager.GetString("SCENES", "ROOM_INVITE");
        }

    }

	void Start() {
        // Both ServerManager check timers start again from zero each time a room scene starts.
        ServerManager.Instance.pingCheckTime = 0f;
        ServerManager.Instance.fetchCheckTime = 0f;
        SetupString();

		// The as-cast yields null when the popup is missing or of another type, so the result is
		// null-checked before old messages are cleared.
		ChatPopup m_chatPopup = PopupManager.GetPopup("ChatPopup") as ChatPopup;
		if(m_chatPopup != null) {
			m_chatPopup.ClearMessages();
		}
		PopupManager.HidePopups(new string[] {"WebViewPopup"});

		// An ActiveGirl above zero picks the VIP background and list_button0. Zero or below picks
		// the room background and list_button1. Either way exactly the first five sortBtnText
		// entries are changed, so the array needs at least five.
		if (ServerManager.Instance.PlayerData.ActiveGirl > 0)
		{
			roomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
			for (int k = 0;k < 5; k++) {
				sortBtnText[k].sprite = Resources.Load<Sprite>("Images/list_button0");
			}
		}
		else
		{
			roomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
			for (int k = 0;k < 5; k++) {
				sortBtnText[k].sprite = Resources.Load<Sprite>("Images/list_button1");
			}
		}

		if (StringDataManager.ActiveLanguages == Languages.ID) {
			roomTitleBG.sprite = Resources.Load<Sprite>("Images/inroom_logo");
			// Resizes the title image to the new sprite's own dimensions.
			roomTitleBG.SetNativeSize();
		}
	}
}

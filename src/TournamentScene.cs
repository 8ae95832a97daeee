/*
 * Tournament lobby screen. Start fills the localized labels and sets up the three round buttons
 * from the player's TournamentRound. It then picks a background and asks the server for tournament
 * info. roundCurrentCount writes three per-round counts into one localized template. Each round
 * handler turns guests away and checks the entry fee, which the winner buff waives for rounds 1
 * and 2 only. Otherwise it opens TournamentInPopup, sets the round number, fee and buff flag, and
 * then calls Localize.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
public class TournamentScene : Scene
{
    public int round1Fee;
    public int round2Fee;
    public int round3Fee;
    public Button round1Btn;
    public Button round2Btn;
    public Button round3Btn;
    public Text info1Text;
    public Text info3Text;
    public Text info4Text;
    public Text win11stText;
    public Text win21stText;
    public Text win31stText;
    public Text win32stText;
    public Text win33stText;
    public Text win34stText;
    public Text btn1Text;
    public Text btn2Text;
    public Text btn3Text;
    public Text current1Text;
    public Text current2Text;
    public Text current3Text;
    public GameObject btn1Round;
    public GameObject btn2Round;
    public GameObject btn3Round;
    public Image TournBG;

    /// <summary>
    /// The labels come first, and then the buttons are set from TournamentRound, which may be
    /// changed in the next step.
    /// </summary>
    private void SetupString()
    {
        info1Text.text = StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_INFO1");
        info3Text.text = StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_INFO3");
        info4Text.text = StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_INFO4");
        win11stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND1_1ST_COINS");
        win21stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND2_1ST_COINS");
        win31stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND3_1ST_COINS");
        win32stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND3_2ST_COINS");
        win33stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND3_3ST_COINS");
        win34stText.text = StringDataManager.GetString("TOURNAMENT", "ROUND3_4ST_COINS");
        // The winner buff moves a player below round 2 to round 1, writing it back to
        // ServerManager.Instance.PlayerData so later reads see 1; a player already at 2 or higher
        // keeps their round.
        if (ServerManager.Instance.playerBuffList.buffData.ContainsKey((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_WINNER) && ServerManager.Instance.PlayerData.TournamentRound < 2)
        {
            ServerManager.Instance.PlayerData.TournamentRound = 1;
        }
        // Round 0 opens round 1. Any other value labels it as passed and turns off the Button
        // component while the label stays visible.
        if (ServerManager.Instance.PlayerData.TournamentRound == 0)
        {
            btn1Text.text = StringDataManager.GetString("TOURNAMENT", "ROUND1_BTN");
            btn1Text.color = Color.white;
            btn1Round.SetActive(true);
        }
        else
        {
            btn1Text.text = StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_PASSED");
            round1Btn.enabled = false;
        }
        // check available round 2
        if (ServerManager.Instance.PlayerData.TournamentRound == 1)
        {
            btn2Text.text = StringDataManager.GetString("TOURNAMENT", "ROUND2_BTN");
            btn2Text.color = Color.white;
            btn2Round.SetActive(true);
        }
        else if (ServerManager.Instance.PlayerData.TournamentRound == 2)
        {
            // At round 2 the round-2 button stays visible as passed but no longer responds.
            btn2Text.text = StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_PASSED");
            round2Btn.enabled = false;
        }
        else
        {
            // Round 0, or any value above 2, hides the round-2 button entirely.
            round2Btn.gameObject.SetActive(false);
        }
        // The round-3 label is set in every case, because the button is either shown at round 2 or
        // hidden.
        btn3Text.text = StringDataManager.GetString("TOURNAMENT", "ROUND3_BTN");
        // check available round 3
        if (ServerManager.Instance.PlayerData.TournamentRound == 2)
        {
            btn3Round.SetActive(true);
            btn3Text.color = Color.white;
        }
        else
        {
            round3Btn.gameObject.SetActive(false);
        }

    }

    private void Start()
    {
        SetupString();
        // Any ActiveGirl above zero picks the VIP background.
        if (ServerManager.Instance.PlayerData.ActiveGirl > 0)
        {
            TournBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        else
        {
            TournBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }
        // Sent after the UI is built, with an empty SFSObject as the payload.
        ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.TOURNAMENT_INFO, new SFSObject()));
    }

    private void Update()
    {
    }
    /// <summary>
    /// Uses the same ROUND_COUNT template for each round; with a template holding {0} and one = 12,
    /// the first label shows 12 in that slot.
    /// </summary>
    public void roundCurrentCount(int one, int two, int three)
    {
        current1Text.text = string.Format(StringDataManager.GetString("TOURNAMENT", "ROUND_COUNT"), one);
        current2Text.text = string.Format(StringDataManager.GetString("TOURNAMENT", "ROUND_COUNT"), two);
        current3Text.text = string.Format(StringDataManager.GetString("TOURNAMENT", "ROUND_COUNT"), three);
    }

    public void OnRound1()
    {
        SoundManager.instance.PlayButtonSound();
        // Guests get RestrictPopup and nothing more; the match with "Guest" is exact, case
        // included.
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
            return;
        }
        bool useVip = false;
        // Only the key of the buff is checked, not its stored string. Without it, InHandMoney must
        // cover round1Fee, and a balance equal to the fee passes because the test is strictly less
        // than.
        if (!ServerManager.Instance.playerBuffList.buffData.ContainsKey((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_WINNER))
        {
            if (ServerManager.Instance.PlayerData.InHandMoney < round1Fee)
            {
                // If the player is short, the same popup opens in error mode with no round or fee
                // set, and the handler stops.
                Popup thePopup2 = PopupManager.ShowPopup("TournamentInPopup");
                // pass argument to joining tournament popup
                var dialogComponent2 = thePopup2.GetComponent<TournamentInPopup>();
                dialogComponent2.errMessage = true;
                dialogComponent2.Localize();
                return;
            }
        }
        else
        {
            // With the buff the money check is skipped entirely, and the popup is told to use the
            // buff.
            useVip = true;
        }
        Popup thePopup = PopupManager.ShowPopup("TournamentInPopup");
        // pass argument to joining tournament popup
        var dialogComponent = thePopup.GetComponent<TournamentInPopup>();
        dialogComponent.roundNum = "1";
        dialogComponent.enterCoins = round1Fee;
        dialogComponent.useVip = useVip;
        dialogComponent.errMessage = false;
        dialogComponent.Localize();
    }
    /// <summary>
    /// Same flow as OnRound1, using round "2" and round2Fee.
    /// </summary>
    public void OnRound2()
    {
        SoundManager.instance.PlayButtonSound();
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
            return;
        }
        bool useVip = false;
        if (!ServerManager.Instance.playerBuffList.buffData.ContainsKey((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_WINNER))
        {
            if (ServerManager.Instance.PlayerData.InHandMoney < round2Fee)
            {
                Popup thePopup2 = PopupManager.ShowPopup("TournamentInPopup");
                // pass argument to joining tournament popup
                var dialogComponent2 = thePopup2.GetComponent<TournamentInPopup>();
                dialogComponent2.errMessage = true;
                dialogComponent2.Localize();
                return;
            }
        }
        else
        {
            useVip = true;
        }
        Popup thePopup = PopupManager.ShowPopup("TournamentInPopup");
        // pass argument to joining tournament popup
        var dialogComponent = thePopup.GetComponent<TournamentInPopup>();
        dialogComponent.roundNum = "2";
        dialogComponent.enterCoins = round2Fee;
        dialogComponent.useVip = useVip;
        dialogComponent.errMessage = false;
        dialogComponent.Localize();
    }

    /// <summary>
    /// The final round ignores the winner buff: the fee check always applies to non-guests, and
    /// useVip is sent as false.
    /// </summary>
    public void OnFinalRound()
    {
        SoundManager.instance.PlayButtonSound();
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
            return;
        }
        if (ServerManager.Instance.PlayerData.InHandMoney < round3Fee)
        {
            Popup thePopup2 = PopupManager.ShowPopup("TournamentInPopup");
            // pass argument to joining tournament popup
            var dialogComponent2 = thePopup2.GetComponent<TournamentInPopup>();
            dialogComponent2.errMessage = true;
            dialogComponent2.Localize();
            return;
        }

        Popup thePopup = PopupManager.ShowPopup("TournamentInPopup");
        // pass argument to joining tournament popup
        var dialogComponent = thePopup.GetComponent<TournamentInPopup>();
        dialogComponent.roundNum = "3";
        dialogComponent.enterCoins = round3Fee;
        dialogComponent.useVip = false;
        dialogComponent.errMessage = false;
        dialogComponent.Localize();
    }
}

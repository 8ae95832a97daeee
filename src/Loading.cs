/*
 * Screen shown while joining a tournament round. Start picks the VIP or standard background, sets
 * the info text, arms a 10-second timer and starts sendEnterTournamentRoom. That coroutine waits 2
 * seconds, resets ServerManager's check state, drops the game server connection and asks the
 * master server to play round TournamentRound + 1. If the timer runs out first, outTournament does
 * the same reset and returns to TournamentScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class Loading : MonoBehaviour
{
    public Image loadingBG;
    public Text loadingInfo;
    public float waitTimer;

    private void Start()
    {
        if (ServerManager.Instance.PlayerData.ActiveGirl > 0)
            loadingBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");

        else
            loadingBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");

        loadingInfo.text = StringDataManager.GetString("SCENES", "TOURNAMENT_LOADING_INFO");

        // The timer starts counting in Start, so the coroutine's 2-second wait uses part of these
        // 10 seconds and about 8 remain for a reply.
        waitTimer = 10f;

        StartCoroutine(sendEnterTournamentRoom());
    }

    private void Update()
    {
        // This keeps counting after the request is sent. If no reply leaves this scene before the
        // timer runs out, outTournament fires once, and Update stops until the scene changes.
        waitTimer -= Time.smoothDeltaTime;
        if(waitTimer <= 0f)
        {
            enabled = false;
            outTournament();
        }
    }

    public void outTournament()
    {
        // clear before scene
        ServerManager.Instance.pingCheckTime = 0;
        ServerManager.Instance.chkPopup = false;
        ServerManager.Instance.fetchCheckTime = 0;


        StopAllCoroutines();
        if (ServerManager.Instance.GameSmartFox != null)
        {
            ServerManager.Instance.GameSmartFox.RemoveAllEventListeners();
            ServerManager.Instance.GameSmartFox.Disconnect();
        }
        
        PopupManager.HideAllPopups(string.Empty);
        SceneManager.LoadScene("TournamentScene");
    }

    public IEnumerator sendEnterTournamentRoom()
    {
        yield return new WaitForSeconds(2f);
 
        // clear before scene
        ServerManager.Instance.pingCheckTime = 0;
        ServerManager.Instance.chkPopup = false;
        ServerManager.Instance.fetchCheckTime = 0;


        StopAllCoroutines();
        if (ServerManager.Instance.GameSmartFox != null)
        {
            ServerManager.Instance.GameSmartFox.RemoveAllEventListeners();
            ServerManager.Instance.GameSmartFox.Disconnect();
        }

        
        PopupManager.HideAllPopups(string.Empty);

        // The loading popup is shown after HideAllPopups, which would otherwise clear it.
        PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));

        ISFSObject sendObj = new SFSObject();
        // For example, TournamentRound 3 requests round 4.
        sendObj.PutInt(ServerConstant.TOURNAMENT_ROUND, ServerManager.Instance.PlayerData.TournamentRound + 1);

        ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.PLAY_TOURNAMENT, sendObj));
    }
}

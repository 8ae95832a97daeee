/*
 * Fills a panel of player slots from a server player list, in a large or a small layout. Start
 * subscribes to ServerManager's player-list event and sends the first request, and RefreshList
 * sends it again every 60 seconds. Each reply replaces the shared data list, fills the slots of
 * whichever menu is active and starts a coroutine that loads photos in list order.
 * ProfilePictures, data and both slot lists share the same index, so entry i of each belongs to
 * the same player. OnArrow_Click switches layouts and fills the newly shown slots from the data
 * already held.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

public class FriendHUD : MonoBehaviour
{
    /// <summary>
    /// Slot counts here limit how many players are shown; extra players in data are skipped.
    /// </summary>
    public List<FriendObject> BigList, SmallList;
    public GameObject BigMenu, SmallMenu;
    public RectTransform ArrowButton, Title;
    private List<PlayerListData> data = new List<PlayerListData>();
    /// <summary>
    /// Entry i is the picture for data[i], reused across refreshes and replaced in place.
    /// </summary>
    public List<Texture2D> ProfilePictures;

    void Start()
    {
        ProfilePictures = new List<Texture2D>();
        ServerManager.Instance.OnGetPlayerList += HandleOnGetPlayerList;
        ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.DISPLAY_SOME_USERS, new Sfs2X.Entities.Data.SFSObject()));
        StartCoroutine(RefreshList());
    }

    IEnumerator RefreshList()
    {
        while (true)
        {
            yield return new WaitForSeconds(60.0f);
            // The shared PlayerProfilePopup.g_proFileJson is cleared before each repeat request.
            PlayerProfilePopup.g_proFileJson.Clear();
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.DISPLAY_SOME_USERS, new Sfs2X.Entities.Data.SFSObject()));
        }
    }

    void HandleOnGetPlayerList(string JsonData)
    {
        // A destroyed MonoBehaviour compares equal to null in Unity, so a reply reaching a
        // destroyed HUD only unsubscribes the handler.
        if (this != null)
        {
            if (gameObject != null)
            {
                data = JsonConvert.DeserializeObject<List<PlayerListData>>(JsonData);
                // Photos are fetched in a new coroutine for each reply received, so the slots are
                // filled first and get their pictures later.
                StartCoroutine(DownloadPictures());
                // Only the visible menu is set up here; the hidden one is filled when
                // OnArrow_Click shows it.
                if (BigMenu.activeSelf)
                    SetBigList();
                if (SmallMenu.activeSelf)
                    SetSmallList();
            }
            else
            {
                RemoveDelegates();
            }
        }
        else
        {
            RemoveDelegates();
        }
    }

    /// <summary>
    /// Downloads run one after another, each waiting on the previous yield, so picture i appears
    /// only after pictures 0 to i-1 are done.
    /// </summary>
    IEnumerator DownloadPictures()
    {
        int i = 0;
        foreach (PlayerListData player in data)
        {
            // Add blank sprite
            if (ProfilePictures.Count <= i)
                ProfilePictures.Add(new Texture2D(1, 1, TextureFormat.ARGB32, false));

            string photoURL = ServerManager.Instance.ImageURL + player.PlayerID.ToString() + ".jpg";
            WWW WebServer = new WWW(photoURL);
            yield return WebServer;
            Texture2D picture;
            if (string.IsNullOrEmpty(WebServer.error))
            {
                // Each read of WWW.texture makes a new texture, so it is read once and destroyed
                // after use.
                Texture2D download = WebServer.texture;
                if (download != null)
                {
                    Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    // The download is re-encoded into a texture owned here, so the WWW texture can
                    // be destroyed.
                    PlayerPhoto.LoadImage(download.EncodeToJPG(100));
                    Destroy(download);
                    picture = PlayerPhoto;
                }
                else
                {
                    if (player.Gender == GenderType.Male)
                        picture = Resources.Load<Texture2D>("Images/DefaultMale");
                    else
                        picture = Resources.Load<Texture2D>("Images/DefaultFemale");
                }
            }
            else
            {
				// A failed request falls back to the default picture for the player's gender, the
				// same as a missing texture.
				if(player.Gender == GenderType.Male)
					picture = Resources.Load<Texture2D>("Images/DefaultMale");
				else
					picture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}
            WebServer.Dispose();

            if (ProfilePictures.Count > i)
                ProfilePictures[i] = picture;
            else
                ProfilePictures.Add(picture);

            // Slots are updated as each picture arrives; players beyond a list's slot count still
            // get a stored picture.
            if (i < BigList.Count)
            {
                BigList[i].setImgMaterial();
                BigList[i].SetProfilePicture(ProfilePictures[i]);
            }
            if(i < SmallList.Count)
            {
                SmallList[i].setImgMaterial();
                SmallList[i].SetProfilePicture(ProfilePictures[i]);
            }
            i++;
        }
    }

    void SetSmallList()
    {
        // i counts players and slots together; slots past the end of data keep their previous
        // setup.
        int i = 0;
        foreach (PlayerListData player in data)
        {
            if (i < SmallList.Count)
            {
                SmallList[i].Setup(player.PlayerID,player.isOnline,player.Gender);
            }
            i++;
        }
    }

    void SetBigList()
    {
        int i = 0;
        foreach (PlayerListData player in data)
        {
            if (i < BigList.Count)
            {
                BigList[i].Setup(player.PlayerID,player.isOnline,player.Gender);
            }
            i++;
        }
    }
    public void OnArrow_Click()
    {
        SoundManager.instance.PlayButtonSound();
        // BigMenu takes SmallMenu's old state and SmallMenu then flips, so one menu ends active:
        // with Small shown, Big turns on and Small off.
        BigMenu.SetActive(SmallMenu.activeSelf);
        SmallMenu.SetActive(!SmallMenu.activeSelf);

        if (BigMenu.activeSelf)
        {
            // The title is moved up in the big layout and down in the small one.
            Title.localPosition = new Vector3(Title.localPosition.x, 150);
            ArrowButton.localRotation = new Quaternion(0, 0, 0, 0);
            SetBigList();
        }
        else
        {
            Title.localPosition = new Vector3(Title.localPosition.x, -40);
            ArrowButton.localRotation = new Quaternion(0, 0, 180, 0);
            SetSmallList();
        }
    }

    public void RemoveDelegates()
    {
        // Detaches the handler so ServerManager stops calling back into this HUD.
        ServerManager.Instance.OnGetPlayerList -= HandleOnGetPlayerList;
    }

    void OnDestroy() { }
}

using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Row in the gift-to-friend list; loads its photo lazily once the row scrolls into view.
/// </summary>
public class GiftFriendObject : MonoBehaviour
{
    public Toggle giftCheckMark;
    public Text friendsName;
    public RawImage Photo;
    private int _playerID;
    private GenderType _gender;
    private GiftToFriendPopup _giftToFriendPopup;
    private bool _isVisible = false;
    private bool _nowProcess = false;

    void Update()
    {
        // Skips visibility checks while the list scrolls and after the photo load has started, so
        // each row fetches once (again only after OnDisable stopped a load).
        if(_isVisible || _giftToFriendPopup == null || _giftToFriendPopup.nowScrolling)
            return;

        RectTransform rt = this.GetComponent<RectTransform>();
		Vector2 pos = rt.position;
		Vector2 sizeDelta = rt.sizeDelta;
        
		Rect rect = new Rect();
		// Fixed 100x100 box hanging below the row's pivot; sizeDelta is read but not used.
		rect.min = new Vector2(pos.x, pos.y - 100);
		rect.max = new Vector2(pos.x + 100, pos.y);

		if(_giftToFriendPopup.IsVisible(rect))
        {
            _isVisible = true;
            _nowProcess = true;
			// Counts in-flight photo loads; OnDisable and the coroutine end each decrement,
			// guarded by _nowProcess.
			_giftToFriendPopup.loadedFriendObjectCount++;
			StartCoroutine (GetProfilePicture ());
		}
    }

    void OnDisable()
    {
        // A disabled row stops its coroutine, so the count is released here instead of at the
        // coroutine end, once, and the photo is fetched again when the row shows again.
        if(_nowProcess)
        {
		    _giftToFriendPopup.loadedFriendObjectCount--;
            _nowProcess = false;
            _isVisible = false;
        }
    }

    public void Activate(int playerID, string nickname, GenderType gender, GiftToFriendPopup giftToFriendPopup)
    {
        _isVisible = false;
        _giftToFriendPopup = giftToFriendPopup;
        _playerID = playerID;
        _gender = gender;

        this.friendsName.text = nickname;
        // Resource name is "Default" plus the enum name, e.g. DefaultMale.
        this.Photo.texture = Resources.Load<Texture2D>("Images/Default" + gender);
        this.giftCheckMark.isOn = false; 
    }

    IEnumerator GetProfilePicture() 
    {
        yield return new WaitForSeconds(0.05f);

        string photoURL = ServerManager.Instance.ImageURL + _playerID + ".jpg";
		WWW WebServer = new WWW(photoURL);
        yield return WebServer;

        if (string.IsNullOrEmpty (WebServer.error) && WebServer.texture != null) {
			Texture2D PlayerPhoto = new Texture2D (1, 1, TextureFormat.ARGB32, false);
			// Re-encodes at JPG quality 100 into a fresh texture; on any failure the gender
			// default set in Activate stays.
			PlayerPhoto.LoadImage (WebServer.texture.EncodeToJPG (100));
            this.Photo.texture = PlayerPhoto;
		}

        _giftToFriendPopup.loadedFriendObjectCount--;
        _nowProcess = false;
    }

    public void SelectFriends()
    {
        GiftToFriendPopup popup = PopupManager.GetPopup("GiftToFriendPopup") as GiftToFriendPopup;
        // Only one friend can be the target: all marks are cleared before toggling this one, and
        // -1 means none selected.
        popup.ClearSelectedFriend();
        this.giftCheckMark.isOn = !this.giftCheckMark.isOn;
        popup.currentTargetID = this.giftCheckMark.isOn ? _playerID : -1;
    }
}

/*
 * Shows one player in a friend list: a masked profile picture and an online indicator. Setup
 * stores the player's id and gender and sets the indicator sprite. setImgMaterial builds the
 * masking material, and SetProfilePicture then places a texture on both the RawImage and that
 * material. GetProfilePicture can instead fetch the photo itself using the stored id, and On_Click
 * opens the player's profile popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendObject : MonoBehaviour
{
    public RawImage ProfilePicture;
    public Image OnlineStatusIndicator;
    /// <summary>
    /// Stays 0 until Setup is called, and On_Click ignores such a slot.
    /// </summary>
    int playerID;
    GenderType Gender;

    public void setImgMaterial()
    {
        ProfilePicture.material = null;
        // Each call makes a new Material using the Custom/AMask shader, with the frame mask bound
        // to _Mask.
        ProfilePicture.material = new Material(Shader.Find("Custom/AMask"));
        ProfilePicture.material.SetTexture("_Mask", Resources.Load<Texture2D>("Images/profile_frame_s mask"));
    }

    public void Setup(int PlayerID, bool isOnline, GenderType playerGender)
    {
        playerID = PlayerID;
        Gender = playerGender;
        if (isOnline)
            OnlineStatusIndicator.sprite = Resources.Load<Sprite>("Images/led_green");
        else
            OnlineStatusIndicator.sprite = Resources.Load<Sprite>("Images/led_grey");
    }

    public void SetProfilePicture(Texture2D newProfilePicture)
    {
        ProfilePicture.texture = newProfilePicture;
        // The material's main texture is set to match the image, so the mask shader draws the new
        // picture.
        ProfilePicture.material.mainTexture = ProfilePicture.mainTexture;
    }

    public IEnumerator GetProfilePicture()
    {
        string photoURL = ServerManager.Instance.ImageURL + playerID.ToString() + ".jpg";
        WWW WebServer = new WWW(photoURL);
        yield return WebServer;
        // On a request error the current texture and size are left unchanged.
        if (string.IsNullOrEmpty(WebServer.error))
        {
            // Each read of WWW.texture makes a new texture, so it is read once and destroyed
            // after use.
            Texture2D download = WebServer.texture;
            if (download != null)
            {
                Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                PlayerPhoto.LoadImage(download.EncodeToJPG(100));
                Destroy(download);
                ProfilePicture.texture = PlayerPhoto;
            }
            else
            {
                if (Gender == GenderType.Male)
                    ProfilePicture.texture = Resources.Load<Texture2D>("Images/DefaultMale");
                else
                    ProfilePicture.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
            }
            // The image is resized to the picture's pixel size, then the mask material gets the
            // same texture.
            ProfilePicture.SetNativeSize();
            ProfilePicture.material.mainTexture = ProfilePicture.mainTexture;
        }
        WebServer.Dispose();
    }

    public void On_Click()
    {
        // Only positive ids open the profile popup.
        if (playerID > 0)
        {
            System.DateTime bef = System.DateTime.Now;
            SoundManager.instance.PlayButtonSound();
            PopupManager.ShowPlayerProfilePopup(playerID, this.ProfilePicture.texture);
            // The time taken by the sound and popup calls, in seconds, is written to
            // ServerManager.testMessage.
            System.TimeSpan elapsed = new System.TimeSpan(System.DateTime.Now.Ticks - bef.Ticks);
            ServerManager.Instance.testMessage = "Elapsed time before sending to server : " + elapsed.TotalSeconds + " second(s)\n";
        }
    }
}

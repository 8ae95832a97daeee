/*
 * Switches one tab between a lit and an unlit state. Each state shows one of two images, colours
 * the label from the button's colour block, and shows or hides the tab's window.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBFriendTab : MonoBehaviour
{
    public int tabID;
    public Button thisButton;
    public Image unlightImage;
    public Image lightImage;
    public Text txtTab;
    public GameObject friendsWindow;

    private FriendsScene friendsScene;
    // Use this for initialization
    void Start ()
    {
        // The cast gives null if the current scene is not a FriendsScene.
        friendsScene = SceneManager.CurrentScene as FriendsScene;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UnlightFriendsWindow()
    {
        lightImage.gameObject.SetActive(false);
        unlightImage.gameObject.SetActive(true);
        // The button's disabled colour greys out the label while the window is hidden.
        txtTab.color = thisButton.colors.disabledColor;
        friendsWindow.SetActive(false);
    }

    /// <summary>
    /// Does the same as OpenFriendsWindow, but first plays the button sound, so it suits a user
    /// click.
    /// </summary>
    public void LightFriendsWindow()
    {
        SoundManager.instance.PlayButtonSound();
        lightImage.gameObject.SetActive(true);
        unlightImage.gameObject.SetActive(false);
        txtTab.color = thisButton.colors.normalColor;
        friendsWindow.SetActive(true);
    }

    /// <summary>
    /// Lights the tab without any sound.
    /// </summary>
    public void OpenFriendsWindow()
    {
        lightImage.gameObject.SetActive(true);
        unlightImage.gameObject.SetActive(false);
        txtTab.color = thisButton.colors.normalColor;
        friendsWindow.SetActive(true);
    }

    public void ActivateFriendsWindow()
    {
    }
}

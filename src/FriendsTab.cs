/*
 * Toggles a tab between lit and unlit. The lit state shows the light image, uses the button's
 * normal colour for the label and shows the window. The unlit state reverses all three and uses
 * the disabled colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsTab : MonoBehaviour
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
        // Stays null unless the active scene is a FriendsScene.
        friendsScene = SceneManager.CurrentScene as FriendsScene;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UnlightFriendsWindow()
    {
        lightImage.gameObject.SetActive(false);
        unlightImage.gameObject.SetActive(true);
        // Borrows the button's disabled tint to dim the label text.
        txtTab.color = thisButton.colors.disabledColor;
        friendsWindow.SetActive(false);
    }

    public void LightFriendsWindow()
    {
        // Only this lighting path plays a sound; OpenFriendsWindow lights the tab silently.
        SoundManager.instance.PlayButtonSound();
        lightImage.gameObject.SetActive(true);
        unlightImage.gameObject.SetActive(false);
        txtTab.color = thisButton.colors.normalColor;
        friendsWindow.SetActive(true);
    }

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

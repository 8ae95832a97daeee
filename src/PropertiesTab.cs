/*
 * A tab button for one property window. ActivateWindow forwards propertiesID to the StoreScene
 * cached in Start. UnlightWindow, LightWindow and OpenWindow tint the button and label and show or
 * hide storeWindow. LightWindow also plays the click sound and slides the shared highlighter to
 * this tab's x position, keeping the highlighter's y and z. OpenWindow shows the window without
 * the sound, the highlighter move or the button tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertiesTab : MonoBehaviour {
    
    public int propertiesID;
    public Button thisButton;
    public Image highlighter;
    public Text txtTab;

    public GameObject storeWindow;

    private StoreScene storeScene;

    void Start () {
        storeScene = SceneManager.CurrentScene as StoreScene;
    }
	
	void Update () {
	
	}

    public void UnlightWindow()
    {
        thisButton.image.color = thisButton.colors.disabledColor;
        txtTab.color = thisButton.colors.disabledColor;
        storeWindow.SetActive(false);
    }

    public void LightWindow()
    {
        SoundManager.instance.PlayButtonSound();
        highlighter.transform.position = new Vector3(this.transform.position.x, highlighter.transform.position.y, highlighter.transform.position.z);

        thisButton.image.color = thisButton.colors.highlightedColor;
        txtTab.color = thisButton.colors.highlightedColor;
        
        storeWindow.SetActive(true);
    }

    public void OpenWindow()
    {
        txtTab.color = thisButton.colors.highlightedColor;
        storeWindow.SetActive(true);
    }

    public void ActivateWindow()
    {
        storeScene.PropertyWindowActivator(propertiesID);
    }
}

/*
 * A top-level store tab that swaps its lit and unlit images and shows or hides storeWindow.
 * ActivateStore passes storeID to the StoreScene cached in Start. LightStore does what OpenStore
 * does, plus the button sound and StoreScene.ResetCapsagirlPosition. An unlit tab's label takes
 * the button's disabled color, and a lit tab's label takes its normal color.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreTab : MonoBehaviour {

    public int storeID;
    public Button thisButton;
    public Image unlightImage;
    public Image lightImage;    
    public Text txtTab;

    public GameObject storeWindow;

    private StoreScene storeScene;

    void Start () {
        storeScene = SceneManager.CurrentScene as StoreScene;       
    }
	
	void Update () {
	
	}

    public void UnlightStore()
    {
        lightImage.gameObject.SetActive(false);
        unlightImage.gameObject.SetActive(true);
        txtTab.color = thisButton.colors.disabledColor;
        storeWindow.SetActive(false);       
    }

    public void LightStore()
    {
        SoundManager.instance.PlayButtonSound();
        lightImage.gameObject.SetActive(true);
        unlightImage.gameObject.SetActive(false);
        txtTab.color = thisButton.colors.normalColor;
        storeWindow.SetActive(true);
        storeScene.ResetCapsagirlPosition();
    }

    public void OpenStore()
    {
        lightImage.gameObject.SetActive(true);
        unlightImage.gameObject.SetActive(false);
        txtTab.color = thisButton.colors.normalColor;
        storeWindow.SetActive(true);
    }

    public void ActivateStore()
    {
        storeScene.StoreActivator(storeID);
    }
}

/*
 * One tab of the friends popup. Lighting it shows the lit image, colours the label with the
 * button's normal colour and shows its window. Unlighting uses the disabled colour and hides the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsPopupTab : MonoBehaviour {
	public int tabID;
	public Button thisButton;
	public Image unlightImage;
	public Image lightImage;
	public Text txtTab;
	public GameObject friendsWindow;
	
	public FriendsPopup friendsPopup ;

	void Start(){

	}
	
	
	void Update(){
		
	}
	
	
	public void UnlightFriendsWindow(){
		lightImage.gameObject.SetActive(false);
		unlightImage.gameObject.SetActive(true);
		txtTab.color = thisButton.colors.disabledColor;
		friendsWindow.SetActive(false);

	}
	

	/// <summary>
	/// Same result as OpenFriendsWindow, but also plays the button sound.
	/// </summary>
	public void LightFriendsWindow(){
		SoundManager.instance.PlayButtonSound ();
		lightImage.gameObject.SetActive(true);
		unlightImage.gameObject.SetActive(false);
		txtTab.color = thisButton.colors.normalColor;
		friendsWindow.SetActive(true);
		

		
		
	}

	/// <summary>
	/// Lights the tab without a sound.
	/// </summary>
	public void OpenFriendsWindow(){  
		lightImage.gameObject.SetActive(true);
		unlightImage.gameObject.SetActive(false);
		txtTab.color = thisButton.colors.normalColor;
		friendsWindow.SetActive(true);
		

		
		
	}
	
	
	public void ActivateFriendsPopupTab(){
	}
	
	
}

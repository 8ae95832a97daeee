/*
 * Announces an accepted request by showing the other player's nickname and a localized message. It
 * then downloads that player's photo, slides the popup from startY to endY, holds it, fades it out
 * and hides it. The animation starts only after the download finishes or fails, so a slow server
 * delays the slide.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class RequestAcceptedPopup : Popup {

	public float endY;
	
	
	public Text Nickname;
	
	public RawImage Photo;
	
	public Text MessageText;
	
	private void SetupString()
	{
		MessageText.text = StringDataManager.GetString("POPUPS", "REQUESTACCEPTED_MESSAGE");
	}
	
	public override void Show ()
	{
		base.Show ();
	}
	
	public void Show(int PlayerID, string playerNickname, GenderType playerGender)
	{
		SetupString ();
		
		Nickname.text = playerNickname;
		
		// Keeps the current x while moving to startY; the animation later forces x to 0.
		gameObject.transform.localPosition = new Vector3( gameObject.transform.localPosition.x, startY );
		
		base.Show ();	
		
		StartCoroutine( GetProfilePicture( PlayerID, playerGender ) );
	}

	public float startY;
	
	public IEnumerator GetProfilePicture( int PlayerID, GenderType playerGender )
	{
		string photoURL = ServerManager.Instance.ImageURL + PlayerID.ToString() + ".jpg";
		WWW WebServer = new WWW(photoURL);
		
		yield return WebServer;
		
		if(string.IsNullOrEmpty( WebServer.error))
		{
			// Each read of WWW.texture makes a new texture, so it is read once and destroyed after use.
			Texture2D download = WebServer.texture;
			if(download != null)
			{
				
				// The pixels are copied into a new non-mipmapped ARGB32 texture by re-encoding at
				// JPG quality 100. LoadImage resizes the 1x1 placeholder to the image size.
				Texture2D PlayerPhoto = new Texture2D (1, 1, TextureFormat.ARGB32, false);
				PlayerPhoto.LoadImage (download.EncodeToJPG (100));
				Destroy (download);
				
				Photo.texture = PlayerPhoto;
			}
			else
			{
				if(playerGender == GenderType.Male)
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
				}
				else
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
				}
			}
		}
		else
		{
			if(playerGender == GenderType.Male)
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			}
			else
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}
		}
		WebServer.Dispose ();

		StartCoroutine( StartAnimSequence() );
	}
	    
	IEnumerator StartAnimSequence()
	{

		float a = 1;
		this.GetComponent<CanvasGroup>().alpha = a;

		Vector3 startpos = new Vector3(0, startY);
		Vector3 endpos = new Vector3(0, endY);

		// Each WaitForSeconds lasts at least one frame, so the 100-step slide takes about 100
		// frames. Step i moves (i+1)/100 of the way, so i = 49 is halfway.
		for(int i = 0 ; i < 100 ; i++)
		{
			gameObject.transform.localPosition = Vector3.Lerp(startpos, endpos, (i+1)/100f);
			yield return new WaitForSeconds(0.002f);
		}
		

		yield return new WaitForSeconds(2f);

		// Alpha drops by 0.01 per step for 100 steps, about one second, and ends near 0 before
		// Hide.
		for( int i = 0 ;i < 100 ; i++ )
		{
			a -= 0.01f;
			this.GetComponent<CanvasGroup>().alpha = a;
			yield return new WaitForSeconds(0.01f);
		}
		
		Hide();
	}
}

/*
 * Base component for each screen. On Awake it registers itself as SceneManager's current scene,
 * and on destruction it calls the virtual OnLeaveScene hook. It keeps the message and
 * friend-request badges in line with ServerManager's counts. It also hides the news web view
 * during an app pause and shows it again on resume. When focus returns, it checks the game or
 * master server connection and restarts from the Launcher scene if the connection has dropped.
 */
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class Scene : MonoBehaviour {
	public GameObject MessageCountBG;
	public GameObject FriendRequestCountBG;
	public Text MessageCountText;
	public Text FriendRequestCountText;
	
	protected GameObject m_cachedGameobject;
	public GameObject CachedGameobject
	{
		get
		{
			if(m_cachedGameobject == null)
			{
				m_cachedGameobject = gameObject;
			}
			
			return m_cachedGameobject;
		}
	}
	
	void OnDestroy()
	{
		OnLeaveScene();
	}

	void Awake(){

		// The last Awake wins, so CurrentScene points at whichever Scene component woke most
		// recently.
		SceneManager.CurrentScene = this;

		SceneManager.CurrentSceneName = this.name;


	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public virtual void InitializeEditorMode()
	{
		
	}
	
	public virtual void InitializeScene()
	{
		
	}
	
	public virtual void OnLeaveScene()
	{
		
	}
	
	
	public void UpdateMessageAndFriendCount()
	{
		
		
		if(MessageCountBG != null)
		{
			// Badges cap at 99, so 150 unread messages shows 99. A count of zero or less hides the
			// badge.
			int MsgCount = Mathf.Min(ServerManager.Instance.UnreadMessage, 99);
			if(MsgCount > 0)
			{
				MessageCountBG.SetActive (true);
				MessageCountText.text = MsgCount.ToString();
			}
			else
			{
				MessageCountBG.SetActive (false);
			}
		}
		
		if(FriendRequestCountBG != null)
		{
			int FrdCount = Mathf.Min(ServerManager.Instance.FriendRequest, 99);
			if(FrdCount > 0)
			{
				FriendRequestCountBG.SetActive (true);
				FriendRequestCountText.text = FrdCount.ToString();
			}
			else
			{
				FriendRequestCountBG.SetActive (false);
			}
		}
		
	}
	
	
	void OnApplicationPause(bool pauseStatus )
	{

		UnityEngine.Debug.Log ("OnApplicationPause"  +  pauseStatus );

		if( pauseStatus )
		{
			// A pause hides only the web view itself; the popup stays open so that resuming can
			// show the view again.
			if( PopupManager.isShowPopups( "WebViewPopup" ) )
			{
				WebViewPopup webviewPopup = PopupManager.GetPopup( "WebViewPopup" ) as WebViewPopup;
				
				webviewPopup.hideWeb();
			}
			

			AndroidKeyboard.Close();

		}
		else
		{
			
			if( PopupManager.isShowPopups( "WebViewPopup" ) )
			{
				WebViewPopup webviewPopup = PopupManager.GetPopup( "WebViewPopup" ) as WebViewPopup;

				webviewPopup.showWeb();
			}
		}

		
	}




	void OnApplicationFocus(bool focusStatus)
	{
		if( focusStatus )
		{
			// The exact type check sends subclasses of RoomScene to the master-server branch.
			if(SceneManager.CurrentScene.GetType() == typeof( RoomScene ) )
			{
				if(ServerManager.Instance.GameSmartFox.IsConnected == true)
				{
					ServerManager.Instance.KeepGameServerAlive();
				}
				else if(ServerManager.Instance.GameSmartFox.IsConnecting == false)
				{
					PopupManager.HideAllPopups(string.Empty);

					// This is set before leaving, so later focus events outside a room skip the
					// master-server check while the Launcher loads.
					ServerManager.nowLauncher = true;
				
					if(ServerManager.m_instance != null)
					{
						Destroy(ServerManager.m_instance);
						ServerManager.m_instance = null;
					}
								
					SA_Singleton<GooglePlayConnection>.instance.disconnect();
					
					SceneManager.LoadScene( "Launcher" );

				}
			}
			else
			{
				if(ServerManager.nowLauncher == false)	 // game 재시작하면 그런 task가 없어짐. 아직 로찡중에는 패스
				{
					if(ServerManager.Instance.MServer.IsConnected == true)
					{
						ServerManager.Instance.KeepMasterServerAlive();
					}
					else if(ServerManager.Instance.MServer.IsConnecting == false)
					{
						PopupManager.HideAllPopups(string.Empty);
						
						ServerManager.nowLauncher = true;
						
						if(ServerManager.m_instance != null)
						{
							Destroy(ServerManager.m_instance);
							ServerManager.m_instance = null;
						}
						
						SA_Singleton<GooglePlayConnection>.instance.disconnect();

						SceneManager.LoadScene( "Launcher" );
					}
				}
			}
		}
	}
}

/*
 * Keeps one persistent component that registers the device for cloud push messages and copies the
 * received registration ID into ServerManager's gcmKey. Reading instance creates the GameObject on
 * demand. AddComponent runs Awake at once, so the object is marked DontDestroyOnLoad and
 * registration starts before the getter returns. Any extra copy placed in a scene destroys itself
 * in Awake.
 */
using UnityEngine;

public class PushNotificationManager : MonoBehaviour {

	private static PushNotificationManager _instance = null;
	public static PushNotificationManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("PushNotificationManager");
				_instance = go.AddComponent<PushNotificationManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reads straight from the service each time; nothing is cached in this component.
	/// </summary>
	public string registeredDeviceID
	{
		get
		{
			return SA_Singleton<GoogleCloudMessageService>.instance.registrationId;
		}
	}
	
	public string lastPushMessage
	{
		get
		{
			return SA_Singleton<GoogleCloudMessageService>.instance.lastMessage;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
			// The return skips listener setup and registration for the duplicate being destroyed.
			return;
		}


		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_service_registration_failed", OnGCMRegFailed);
		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_service_registration_recived", OnGCMRegstered);

		SA_Singleton<GoogleCloudMessageService>.instance.InitPushNotifications();
		SA_Singleton<GoogleCloudMessageService>.instance.RgisterDevice( );
	}

	public void CheckPushNotificationEnable()
	{
	}


	public void NotificaitionEnable()
	{
		// The message-loaded listener is attached only here, never in Awake.
		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_loaded", OnGCMPushMessageLoaded);
	}

	public void NotificationDisable()
	{
		SA_Singleton<GoogleCloudMessageService>.instance.clearEvents ();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void RegisterToGCMServer()
	{
		SA_Singleton<GoogleCloudMessageService>.instance.RgisterDevice( );
	}
	
	public void LoadLastGCMMessage()
	{
		SA_Singleton<GoogleCloudMessageService>.instance.LoadLastMessage();
	}



	void OnGCMRegFailed()
	{
	}
	
	void OnGCMNotificationIdLoaded(int notificationid)
	{
	}
	
	void OnGCMRegstered()
	{
		// The ID is read from the service because this listener receives no arguments.
		ServerManager.Instance.gcmKey = SA_Singleton<GoogleCloudMessageService>.instance.registrationId;
	}

	void OnGCMPushMessageLoaded() {
	}

}

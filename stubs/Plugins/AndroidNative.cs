// Stand-in for the Android Native plug-in: the UnionAssets.FLE event dispatcher, SA_Singleton, the Google
// Play connection, in-app billing, the camera/gallery picker and Google Cloud Messaging. Every answer is
// dispatched later through Engine.Post, never inside the call. Settings (environment variables):
//   GOOGLE_ACCOUNT  = "id:givenName:familyName:email:gender[:imageUrl]"   e.g. "108765:Jane:Doe:jane@example.com:female"
//                     the one Google account on the device. Unset, a connection answers CANCELED (the user
//                     closed the account picker); a connection asking for another e-mail answers INVALID_ACCOUNT.
//   PICK_IMAGE_FILE = an image file that the camera and the gallery hand back; unset or missing, the pick fails.
// Billing answers unpaid: loadStore and retrieveProducDetails succeed, a purchase fails as cancelled by the
// user. Only a test may set AndroidInAppPurchaseManager.TestPurchasesSucceed; then a purchase of an added
// product succeeds and the SKU stays in inventory.purchases until consumed.
// Disconnecting is silent (the service drops no connection on its own, so "player_disconnected" never comes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnionAssets.FLE;
using UnityEngine;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public object data { get; private set; }

		public CEvent(object data)
		{
			this.data = data;
		}
	}

	public class EventDispatcher : MonoBehaviour
	{
		Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

		public void addEventListener(string eventName, EventHandlerFunction handler)
		{
			Listeners(eventName).Add(handler);
		}

		public void addEventListener(string eventName, DataEventHandlerFunction handler)
		{
			Listeners(eventName).Add(handler);
		}

		public void removeEventListener(string eventName, DataEventHandlerFunction handler)
		{
			Listeners(eventName).Remove(handler);
		}

		public void clearEvents()
		{
			listeners.Clear();
		}

		public void dispatch(string eventName, object data = null)
		{
			foreach (Delegate d in Listeners(eventName).ToArray()) {
				if (d is EventHandlerFunction)
					((EventHandlerFunction)d)();
				else
					((DataEventHandlerFunction)d)(new CEvent(data));
			}
		}

		List<Delegate> Listeners(string eventName)
		{
			if (!listeners.ContainsKey(eventName))
				listeners[eventName] = new List<Delegate>();
			return listeners[eventName];
		}
	}
}

public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T _instance;

	public static T instance {
		get {
			if ((UnityEngine.Object)_instance == null) {
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}

public enum GPConnectionState { STATE_DISCONNECTED = 1, STATE_CONNECTING = 2, STATE_CONNECTED = 3 }
public enum GP_ConnectionResultCode { SUCCESS = 0, INVALID_ACCOUNT = 5, CANCELED = 13 }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public const string CONNECTION_RESULT_RECEIVED = "connection_result_received";
	public const string PLAYER_CONNECTED = "player_connected";
	public const string PLAYER_DISCONNECTED = "player_disconnected";
	public const string OAUTH_TOKEN_LOADED = "oauth_token_loaded";
	public const string PERSON_LOADED = "person_loaded";

	// id, givenName, familyName, email, gender[, imageUrl] of the connected account; null when disconnected.
	string[] account;

	public static GPConnectionState state { get; private set; } = GPConnectionState.STATE_DISCONNECTED;
	public string currentAccount { get { return account == null ? null : account[3]; } }
	public string loadedAuthToken { get; private set; }

	// Dispatches CONNECTION_RESULT_RECEIVED (GooglePlayConnectionResult), then PLAYER_CONNECTED on success.
	public void connect(string accountName = null)
	{
		if (state != GPConnectionState.STATE_DISCONNECTED)
			return;
		state = GPConnectionState.STATE_CONNECTING;
		Engine.Post(() => {
			string setting = Environment.GetEnvironmentVariable("GOOGLE_ACCOUNT");
			string[] parts = string.IsNullOrEmpty(setting) ? null : setting.Split(new[] { ':' }, 6);
			GooglePlayConnectionResult result = new GooglePlayConnectionResult();
			if (parts == null && string.IsNullOrEmpty(accountName))
				result.code = GP_ConnectionResultCode.CANCELED;
			else if (parts == null || parts.Length < 5 || !string.IsNullOrEmpty(accountName) && !string.Equals(accountName, parts[3], StringComparison.OrdinalIgnoreCase))
				result.code = GP_ConnectionResultCode.INVALID_ACCOUNT;
			else
				account = parts;
			state = result.IsSuccess ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
			dispatch(CONNECTION_RESULT_RECEIVED, result);
			if (result.IsSuccess)
				dispatch(PLAYER_CONNECTED);
		});
	}

	public void disconnect()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
		account = null;
		loadedAuthToken = null;
	}

	// Dispatches OAUTH_TOKEN_LOADED; loadedAuthToken is a new token, or null when not connected.
	public void loadToken()
	{
		Engine.Post(() => {
			loadedAuthToken = account == null ? null : Guid.NewGuid().ToString("N");
			dispatch(OAUTH_TOKEN_LOADED);
		});
	}

	// Dispatches PERSON_LOADED with the account's profile as people/me JSON, or null when not connected.
	public void loadPerson()
	{
		Engine.Post(() => dispatch(PERSON_LOADED, account == null ? null : JsonConvert.SerializeObject(new {
			id = account[0],
			name = new { givenName = account[1], familyName = account[2] },
			gender = account[4],
			image = new { url = account.Length > 5 ? account[5] : "" }
		})));
	}
}

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> purchases { get; private set; } = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
	public int response { get; private set; }
	public string message { get; private set; }
	public GooglePurchaseTemplate purchase { get; private set; }
	public bool isSuccess { get { return response == 0; } }

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}
}

// The plug-in's settings asset; empty unless the Player or a test fills it.
public class AndroidNativeSettings
{
	public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();
	public List<string> InAppProducts = new List<string>();
	public string base64EncodedPublicKey = "";
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	// Test switch, false unless a test sets it: purchases succeed instead of answering unpaid.
	public static bool TestPurchasesSucceed;

	List<string> products = new List<string>();

	public AndroidInventory inventory { get; private set; } = new AndroidInventory();

	public void addProduct(string SKU)
	{
		products.Add(SKU);
	}

	public void loadStore(string base64EncodedPublicKey)
	{
		Answer("on_billing_setup_finished", () => new BillingResult(0, "Setup successful."));
	}

	public void retrieveProducDetails()
	{
		Answer("on_retrieve_produc_finished", () => new BillingResult(0, "OK"));
	}

	public void purchase(string SKU)
	{
		Answer("on_product_purchased", () => {
			if (!TestPurchasesSucceed)
				return new BillingResult(1, "User canceled.");
			if (!products.Contains(SKU))
				return new BillingResult(4, "Item unavailable.");
			if (inventory.purchases.Exists(p => p.SKU == SKU))
				return new BillingResult(7, "Item already owned.");
			GooglePurchaseTemplate bought = new GooglePurchaseTemplate { SKU = SKU };
			inventory.purchases.Add(bought);
			return new BillingResult(0, "Purchase successful.", bought);
		});
	}

	public void consume(string SKU)
	{
		Answer("on_product_consumed", () => {
			GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
			if (owned == null)
				return new BillingResult(8, "Item not owned.");
			inventory.purchases.Remove(owned);
			return new BillingResult(0, "Consume successful.", owned);
		});
	}

	void Answer(string eventName, Func<BillingResult> result)
	{
		Engine.Post(() => dispatch(eventName, result()));
	}
}

public class AndroidImagePickResult
{
	public Texture2D image { get; private set; }

	public AndroidImagePickResult(Texture2D image)
	{
		this.image = image;
	}
}

public class AndroidCamera : SA_Singleton<AndroidCamera>
{
	public Action<AndroidImagePickResult> OnImagePicked = delegate { };

	public void GetImageFromCamera()
	{
		Pick();
	}

	public void GetImageFromGallery()
	{
		Pick();
	}

	void Pick()
	{
		Engine.Post(() => {
			string file = Environment.GetEnvironmentVariable("PICK_IMAGE_FILE");
			Texture2D image = null;
			if (!string.IsNullOrEmpty(file) && File.Exists(file)) {
				image = new Texture2D(1, 1);
				if (!image.LoadImage(File.ReadAllBytes(file)))
					image = null;
			}
			OnImagePicked(new AndroidImagePickResult(image));
		});
	}
}

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
	bool inited;

	public string registrationId { get; private set; } = "";
	public string lastMessage { get; private set; } = "";

	public void InitPushNotifications()
	{
		inited = true;
	}

	// The service gives one registration id per device, so it is derived from the device id.
	public void RgisterDevice()
	{
		Engine.Post(() => {
			if (!inited) {
				dispatch("cloud_message_service_registration_failed");
				return;
			}
			registrationId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).ToLowerInvariant();
			dispatch("cloud_message_service_registration_recived");
		});
	}

	// No push message ever arrives in the stand-in, so the last message stays empty.
	public void LoadLastMessage()
	{
		Engine.Post(() => dispatch("cloud_message_loaded"));
	}
}

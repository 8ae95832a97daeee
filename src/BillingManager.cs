/*
 * Wraps Android in-app billing behind a persistent singleton. init registers the configured
 * products, subscribes to purchase, consume and setup events, and loads the store. Setup
 * completion then triggers a product-details request, and when that succeeds the manager is marked
 * initialised and leftover purchases are consumed one after another. Purchase and consume results
 * are routed to success or failure actions.
 */
using UnityEngine;
using UnionAssets.FLE;

public class BillingManager : MonoBehaviour {

    /// <summary>
    /// Set only when product details are retrieved successfully; read through isInited.
    /// </summary>
    static bool _isManagedProductsInited = false;
    /// <summary>
    /// Static, so listeners are registered once per process even if init is called again.
    /// </summary>
    static bool ListnersAdded = false;

    public System.Action<BillingResult> onPuchaseFinished;
    public System.Action<BillingResult> onPuchaseFailed;
    public System.Action<BillingResult> onConsumeFinished;
    public System.Action<BillingResult> onConsumeFailed;

    private static BillingManager _instance = null;
    public static BillingManager instance
    {
        get
        {
            // AddComponent runs Awake before _instance is assigned, so Awake finds it null, adopts
            // the new object, keeps it across scenes and calls init.
            if (_instance == null)
            {
                GameObject go = new GameObject("BillingManager");
                _instance = go.AddComponent<BillingManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A second BillingManager is destroyed and skips init.
            Destroy(gameObject);
            return ;
        }

        init();
    }
    //--------------------------------------
    // INITIALIZE
    //--------------------------------------
    public void init()
    {

        if(ListnersAdded) {
            return;
        }

        foreach(string key in AndroidNativeSettings.Instance.InAppProducts) {
            AndroidInAppPurchaseManager.instance.addProduct(key);
        }

        AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnProductPurchased);
        AndroidInAppPurchaseManager.instance.addEventListener("on_product_consumed", OnProductConsumed);
        AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);

        // Loading the store with the public key from the settings asset starts the setup that ends
        // in OnBillingConnected.
        AndroidInAppPurchaseManager.instance.loadStore(AndroidNativeSettings.Instance.base64EncodedPublicKey);

        ListnersAdded = true;
    }



    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
    }

    //--------------------------------------
    //  PUBLIC METHODS
    //--------------------------------------

    public static void purchase(string SKU) {
        AndroidInAppPurchaseManager.instance.purchase(SKU);
    }

    public static void consume(string SKU) {
        AndroidInAppPurchaseManager.instance.consume(SKU);
    }

    public static bool isInited {
        get {
            return _isManagedProductsInited;
        }
    }



    //--------------------------------------
    //  EVENTS
    //--------------------------------------
        
    private void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
    }
        
        
    private void OnProductPurchased(CEvent e)
	{
        // Success goes to onPuchaseFinished and failure to onPuchaseFailed; either is skipped when
        // no handler is attached.
        BillingResult result = e.data as BillingResult;
        if(result.isSuccess)
        {
            if(onPuchaseFinished != null)
                onPuchaseFinished(result);
        }
        else
        {
            if (onPuchaseFailed != null)
                onPuchaseFailed(result);
        }
    }

    private void OnProductConsumed(CEvent e) {
        BillingResult result = e.data as BillingResult;
        if(result.isSuccess) {
            if(onConsumeFinished != null)
                onConsumeFinished(result);
        }
        else {
            if (onConsumeFailed != null)
                onConsumeFailed(result);
        }
    }
        
        
    private void OnRetrieveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;

        // Unsubscribes itself so the handler runs once per retrieval.
        AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
        
        if(result.isSuccess)
		{
            _isManagedProductsInited = true;
            if(AndroidInAppPurchaseManager.instance.inventory.purchases.Count > 0) {
                InventoryConsume();
            }
                    
        } else {
            PopupManager.ShowNotificationPopup("Failed : " + result.response.ToString() + " " + result.message);
        }
	}

    private void OnBillingConnected(CEvent e) {
        BillingResult result = e.data as BillingResult;

        AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
        
        if (result.isSuccess) {
            // Product details are requested only after billing setup succeeds; a failed setup is
            // not reported here.
            AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);

            AndroidInAppPurchaseManager.instance.retrieveProducDetails();

            
        }
    }

    void InventoryConsume()
    {
        // ConsumedInvetory unsubscribes itself and calls back here while purchases remain, so
        // leftover purchases are consumed one at a time, the chain continuing only through
        // onConsumeFinished.
        onConsumeFinished += ConsumedInvetory;
        consume(AndroidInAppPurchaseManager.instance.inventory.purchases[0].SKU);
    }

    void ConsumedInvetory(BillingResult result)
    {
        onConsumeFinished -= ConsumedInvetory;

        if(AndroidInAppPurchaseManager.instance.inventory.purchases.Count > 0) {
            InventoryConsume();
        }
    }

}

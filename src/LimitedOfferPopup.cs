using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LimitedOfferPopup : Popup
{
    public Text TitleText;
    public Text DescriptionText;
    public Text NotificationText;
    public Text BuyButtonText;
    public Text FreeBonusText;

    [SerializeField] private Text _diamonds;
    [SerializeField] private Text _bonus;

    public int Timer;
    DiamondData data;

    public override void Show()
    {
        base.Show();
        List<string> keys = new List<string>(DiamondDataManager.data.Keys);
        for(int i = 0, max = keys.Count; i < max; i++)
        {
            if(DiamondDataManager.data[keys[i]].isSpecialOffer)
            {
                data = DiamondDataManager.data[keys[i]];
                break;
            }
        }
        TitleText.text = StringDataManager.GetString("POPUPS", "OFFER_TITLE");
        DescriptionText.text = string.Format(StringDataManager.GetString("POPUPS", "OFFER_DESC"), data.diamonds,
                                           CapsaUtilities.ConvertDisplayNumber( data.diamonds * 10000),
                                           CapsaUtilities.ConvertDisplayNumber(data.bonusCoins) );
        _diamonds.text = data.diamonds + " " + StringDataManager.GetString("OTHER", "DIAMONDS");
        _bonus.text = CapsaUtilities.ConvertDisplayNumber(data.bonusCoins) + " " + StringDataManager.GetString("OTHER", "BONUS") + " " + StringDataManager.GetString("OTHER", "COINS");
        BuyButtonText.text = string.Format(StringDataManager.GetString("POPUPS", "OFFER_BUY"), StringDataManager.GetString("OTHER", "CURRENCY") + " " + data.price.ToString("#,##0.###")); 
        FreeBonusText.text = string.Format(StringDataManager.GetString("POPUPS", "OFFER_FREE_BONUS"), Mathf.RoundToInt((float)data.bonusCoins / (float)(data.diamonds * 10000) * 100));
        Timer = SpecialEvetButtonList.specialEventData.SpecialOfferTimeLeft;
        StartCoroutine(StartCountdown());
    }

    public override void Hide()
    {
        base.Hide();
        StopAllCoroutines();
    }

    public void BuyNow_Click()
    {
        SoundManager.instance.PlayButtonSound();
#if (UNITY_ANDROID || UNITY_IPHONE || UNITY_WP8) && !UNITY_EDITOR
		#if UNITY_ANDROID || UNITY_IPHONE
		BillingManager.instance.init();
		BillingManager.instance.onPuchaseFailed += OnPurchaseFailed;
		BillingManager.instance.onPuchaseFinished += OnPurchaseFinished;
		BillingManager.purchase(data.ID);
		#endif
#else
        ServerManager.Instance.RequestBuyingDiamond(data.diamonds.ToString());
#endif

    }

    public IEnumerator StartCountdown()
    {
        while (Timer > 0)
        {
            Timer--;
            int minute = Mathf.FloorToInt(Timer / 60f);
            int seconds = Timer % 60;
            NotificationText.text = string.Format(StringDataManager.GetString("POPUPS", "OFFER_NOTIF"), minute, seconds);
            yield return new WaitForSeconds(1f);
        }
        Hide();
    }

    private void OnPurchaseFinished( BillingResult result)
    {
        BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
        BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
        BillingManager.instance.onConsumeFailed += OnConsumeFailed;
        BillingManager.instance.onConsumeFinished += OnConsumeFinished;
        BillingManager.consume(result.purchase.SKU);
    }

    private void OnPurchaseFailed(BillingResult result)
    {
        BillingManager.instance.onPuchaseFailed -= OnPurchaseFailed;
        BillingManager.instance.onPuchaseFinished -= OnPurchaseFinished;
        PopupManager.ShowNotificationPopup("Failed : " + result.response.ToString() + " " + result.message);
    }

    private void OnConsumeFinished(BillingResult result)
    {
        BillingManager.instance.onConsumeFailed -= OnConsumeFailed;
        BillingManager.instance.onConsumeFinished -= OnConsumeFinished;
        ServerManager.Instance.OnGoogleInAppSuccessConsume += OnGoogleInAppSucceedApply;
        ServerManager.Instance.OnGoogleInAppFailedConsume += OnGoogleInAppFailedApply;
        ServerManager.Instance.RequestApplyGooglePurchase(result);
    }

    private void OnConsumeFailed(BillingResult result)
    {
        BillingManager.instance.onConsumeFailed -= OnConsumeFailed;
        BillingManager.instance.onConsumeFinished -= OnConsumeFinished;
        PopupManager.ShowNotificationPopup("Failed : " + result.response.ToString() + " " + result.message);
    }

    private void OnGoogleInAppSucceedApply(BillingResult result)
    {
        ServerManager.Instance.OnGoogleInAppSuccessConsume -= OnGoogleInAppSucceedApply;
        ServerManager.Instance.OnGoogleInAppFailedConsume -= OnGoogleInAppFailedApply ;
        Hide();
        PopupManager.ShowNotificationPopup("Diamonds " + DiamondDataManager.data[result.purchase.SKU].diamonds + " pices Purchse success!!");
    }

    private void OnGoogleInAppFailedApply(BillingResult result)
    {
        ServerManager.Instance.OnGoogleInAppSuccessConsume -= OnGoogleInAppSucceedApply;
        ServerManager.Instance.OnGoogleInAppFailedConsume -= OnGoogleInAppFailedApply;
        NotificationPopup popup = PopupManager.ShowNotificationPopup("Purchase Item Apply Failed!") as NotificationPopup;
    }
}

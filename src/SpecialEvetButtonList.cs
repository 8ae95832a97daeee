/*
 * Keeps the special-event buttons in step with counts from the server. OnEnable hides all buttons,
 * zeroes the stored copy and requests the numbers, and Update does nothing until the reply
 * arrives. OnGetSpecialEventNumbers replaces the shared static data, may open a bankrupt popup,
 * rebuilds the buff item list and starts the offer countdown. From then on, every frame copies the
 * static data into the per-instance copy and sets the gift, limited offer, daily spin and free
 * coins buttons from it.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEvetButtonList : MonoBehaviour
{
    /// <summary>
    /// Indexed by SpecialEventButtonIndex cast to int, so the array order must follow that enum.
    /// </summary>
    public GameObject[] buttons;
    /// <summary>
    /// Static and replaced on each server reply, so all instances read the same latest data.
    /// </summary>
    public static SpecialEventData specialEventData = new SpecialEventData();
    
    /// <summary>
    /// Per-instance copy that drives the buttons; Update syncs it from the static data.
    /// </summary>
    public SpecialEventData storedSpecialEventData = new SpecialEventData();

    public RectTransform gameItemScroll;
    public RectTransform gameItemParent;
    public GameObject gameItemObj;

    /// <summary>
    /// Set in OnEnable when the request goes out and cleared by the reply; Update skips while it is
    /// set.
    /// </summary>
    bool isWatingRequest = false;

    [SerializeField]
    Text giftCountText;

    void Start()
    {
    }

    /// <summary>
    /// Once the reply has arrived, syncs the data and refreshes the buttons every frame.
    /// </summary>
    void Update()
    {
        if (isWatingRequest)
            return;

        CheckAndSetSpecialEventData();
        SetSpecialButtonActivate();
    }

    /// <summary>
    /// Copies each listed field whose value differs, so afterwards every one of these fields
    /// matches the static data, then refreshes the buttons.
    /// </summary>
    private void CheckAndSetSpecialEventData()
    {
        if (storedSpecialEventData.DailySpinDay != specialEventData.DailySpinDay)
        {
            storedSpecialEventData.DailySpinDay = specialEventData.DailySpinDay;
        }

        if (storedSpecialEventData.TotalGift != specialEventData.TotalGift)
        {
            storedSpecialEventData.TotalGift = specialEventData.TotalGift;

        }
        if (storedSpecialEventData.DailySpinLeft != specialEventData.DailySpinLeft)
        {
            storedSpecialEventData.DailySpinLeft = specialEventData.DailySpinLeft;
        }
        if (storedSpecialEventData.DailySpinTotal != specialEventData.DailySpinTotal)
        {
            storedSpecialEventData.DailySpinTotal = specialEventData.DailySpinTotal;

        }
        if (storedSpecialEventData.TotalNewMessage != specialEventData.TotalNewMessage)
        {
            storedSpecialEventData.TotalNewMessage = specialEventData.TotalNewMessage;

        }
        if (storedSpecialEventData.TotalFriendRequest != specialEventData.TotalFriendRequest)
        {
            storedSpecialEventData.TotalFriendRequest = specialEventData.TotalFriendRequest;
        }
        if (storedSpecialEventData.BankruptFreeCharge != specialEventData.BankruptFreeCharge)
        {
            storedSpecialEventData.BankruptFreeCharge = specialEventData.BankruptFreeCharge;
        }
        if (storedSpecialEventData.BankruptSpecialOffer != specialEventData.BankruptSpecialOffer)
        {
            storedSpecialEventData.BankruptSpecialOffer = specialEventData.BankruptSpecialOffer;
        }
        if (storedSpecialEventData.SpecialOfferTimeLeft != specialEventData.SpecialOfferTimeLeft)
        {
            storedSpecialEventData.SpecialOfferTimeLeft = specialEventData.SpecialOfferTimeLeft;
        }
        if (storedSpecialEventData.BuffJumpTimeLeft != specialEventData.BuffJumpTimeLeft)
        {
            storedSpecialEventData.BuffJumpTimeLeft = specialEventData.BuffJumpTimeLeft;
        }
        if (storedSpecialEventData.BuffJokerTimeLeft != specialEventData.BuffJokerTimeLeft)
        {
            storedSpecialEventData.BuffJokerTimeLeft = specialEventData.BuffJokerTimeLeft;
        }
        if (storedSpecialEventData.BuffSuperAdminTimeLeft != specialEventData.BuffSuperAdminTimeLeft)
        {
            storedSpecialEventData.BuffSuperAdminTimeLeft = specialEventData.BuffSuperAdminTimeLeft;
        }

        SetSpecialButtonActivate();
    }

    /// <summary>
    /// Caps the displayed count at 99; for example, 150 gifts show as 99.
    /// </summary>
    public void SetGiftCount(int count)
    {
        count = Mathf.Min(count, 99);
        giftCountText.text = count.ToString();
    }

    /// <summary>
    /// 버튼 On/Off
    /// </summary>
    public void SetActiveButton(SpecialEventButtonIndex index, bool isActive)
    {
        // The index is the enum value; a value beyond the array length throws.
        buttons[(int)index].SetActive(isActive);
    }

    /// <summary>
    /// Hides every button and clears the stored counts, so nothing shows stale values while waiting
    /// for the server.
    /// </summary>
    void OnEnable()
    {
        foreach (GameObject button in buttons)
        {
            button.SetActive(false);
        }
        // The bankrupt flags and the offer time are not reset here; they keep their values until
        // the next sync.
        storedSpecialEventData.DailySpinDay = 0;
        storedSpecialEventData.DailySpinLeft = 0;
        storedSpecialEventData.DailySpinTotal = 0;
        storedSpecialEventData.TotalFriendRequest = 0;
        storedSpecialEventData.TotalGift = 0;
        storedSpecialEventData.TotalNewMessage = 0;

        storedSpecialEventData.BuffJumpTimeLeft = 0;
        storedSpecialEventData.BuffJokerTimeLeft = 0;
        storedSpecialEventData.BuffSuperAdminTimeLeft = 0;

        // Blocks Update until OnGetSpecialEventNumbers clears the flag.
        isWatingRequest = true;
        ServerManager.Instance.OnGetSpecialEventNumbers += OnGetSpecialEventNumbers;
        ServerManager.Instance.RequestSpecialEventNumbers();
    }

    void OnDisable()
    {
        // Unsubscribes so that a disabled list ignores later replies.
        ServerManager.Instance.OnGetSpecialEventNumbers -= OnGetSpecialEventNumbers;
    }

    /// <summary>
    /// Replaces the static data with the reply, then acts on its values.
    /// </summary>
    public void OnGetSpecialEventNumbers(string jsonString)
    {
        specialEventData = JsonConvert.DeserializeObject<SpecialEventData>(jsonString);

        isWatingRequest = false;

        // Free charge takes priority, so the limited offer popup opens only when no free charge is
        // offered.
        if (specialEventData.BankruptFreeCharge)
        {
            PopupManager.ShowPopup("FreeChargePopup");

        }
        else if (specialEventData.BankruptSpecialOffer)
        {
            PopupManager.ShowPopup("LimitedOfferPopup");
        }

        // Destroys the children from the last index down, which removes the previous buff items
        // before new ones are added.
        for (int i = gameItemParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(gameItemParent.transform.GetChild(i).gameObject);      
        }

        int count = 0;

        // Each active buff adds one item: jump uses item ID 1000, joker 1002 and super admin 1004,
        // each with its remaining time.
        if (specialEventData.BuffJumpTimeLeft > 0)
        {
            GameObject scorllChild = Instantiate(gameItemObj);
            RectTransform scorllChildRect = scorllChild.GetComponent<RectTransform>();

            scorllChildRect.SetParent(gameItemParent);
            // Resets the scale after parenting, so the item keeps unit scale under the scroll
            // parent.
            scorllChildRect.transform.localScale = new Vector3(1f, 1f, 1f);
            ItemUseObj item = scorllChild.GetComponent<ItemUseObj>();
            item.GameItemID = 1000;
            item.GameExtraTime = specialEventData.BuffJumpTimeLeft;
            item.Init();
            count++;
        }
        if (specialEventData.BuffJokerTimeLeft > 0)
        {
  
            GameObject scorllChild = Instantiate(gameItemObj);
            RectTransform scorllChildRect = scorllChild.GetComponent<RectTransform>();

            scorllChildRect.SetParent(gameItemParent);
            scorllChildRect.transform.localScale = new Vector3(1f, 1f, 1f);
            ItemUseObj item = scorllChild.GetComponent<ItemUseObj>();
            item.GameItemID = 1002;
            item.GameExtraTime = specialEventData.BuffJokerTimeLeft;
            item.Init();
            count++;
        }
        if (specialEventData.BuffSuperAdminTimeLeft > 0)
        {
            GameObject scorllChild = Instantiate(gameItemObj);
            RectTransform scorllChildRect = scorllChild.GetComponent<RectTransform>();

            scorllChildRect.SetParent(gameItemParent);
            scorllChildRect.transform.localScale = new Vector3(1f, 1f, 1f);
            ItemUseObj item = scorllChild.GetComponent<ItemUseObj>();
            item.GameItemID = 1004;
            item.GameExtraTime = specialEventData.BuffSuperAdminTimeLeft;
            item.Init();
            count++;
        }

        // Starts the one-per-second countdown of the special offer time.
        StartCoroutine(SpecialOfferCountDown());

        // Passes the unread message and friend request counts on to ServerManager.
        ServerManager.Instance.UnreadMessage = specialEventData.TotalNewMessage;
        ServerManager.Instance.FriendRequest = specialEventData.TotalFriendRequest;

    }


    /// <summary>
    /// The gift button shows whenever a gift is waiting, along with its capped count.
    /// </summary>
    private void SetSpecialButtonActivate()
    {
        SetActiveButton(SpecialEventButtonIndex.Gift,
                            storedSpecialEventData.TotalGift > 0 ? true : false);
        if (storedSpecialEventData.TotalGift > 0)
        {
            SetGiftCount(storedSpecialEventData.TotalGift);
        }

        // The Android icon badge always receives the raw gift total, zero included.
        if (CapsaUtilities.g_androidPlugin != null) CapsaUtilities.g_androidPlugin.CallStatic("updateIconBadge", storedSpecialEventData.TotalGift);


        SetActiveButton(SpecialEventButtonIndex.LimitedOffer,
                                           storedSpecialEventData.BankruptSpecialOffer);
        // Daily spin shows while spins remain; limited offer and free coins follow their flags.
        SetActiveButton(SpecialEventButtonIndex.DailySpin,
                                            storedSpecialEventData.DailySpinLeft > 0 ? true : false);
        SetActiveButton(SpecialEventButtonIndex.FreeCoins,
                                            storedSpecialEventData.BankruptFreeCharge);
    }

    /// <summary>
    /// Lowers the static offer time by one each second, then clears the static offer flag. The next
    /// sync copies that flag and hides the limited offer button. For example, 3 seconds left ends
    /// after about three one-second waits.
    /// </summary>
    public IEnumerator SpecialOfferCountDown()
    {
        while (specialEventData.SpecialOfferTimeLeft > 0)
        {
            specialEventData.SpecialOfferTimeLeft -= 1;
            yield return new WaitForSeconds(1);
        }

        specialEventData.BankruptSpecialOffer = false;
    }
}

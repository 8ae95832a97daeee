/*
 * Exercises the store scene end to end against the in-process game server. It covers buying coins,
 * VIP girls, game items and properties, Google Play diamond purchases, voucher entry, gifts to
 * friends, the limited offer, and tab navigation. Member creates a server account and SaveLogin
 * writes its credentials, so the Launch inside OpenStore logs that account in; without them a new
 * guest is made. Tests assert both the scene's texts and the server's Player record, so each
 * change is checked on both sides.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
	/// <summary>A signed-in player: an e-mail account made in the server's World (sign-up is another job),
	/// its credentials saved in PlayerPrefs "CapsaSaveData" as ServerManager saves them.</summary>
	static GameServer.Player Member(Harness h, string login = "jane@example.com") { return h.Account(login, "secret"); }

	/// <summary>
	/// The password written here matches the one Member gives every account. This must run before
	/// OpenStore, because the saved login is read when the app starts.
	/// </summary>
	static void SaveLogin(GameServer.Player p)
	{
		PlayerPrefs.SetString("CapsaSaveData", "{\"LoginID\":\"" + p.LoginID + "\",\"Password\":\"secret\",\"LoginType\":\"Email\"}");
	}

	/// <summary>Starts the app (logging the saved player in, or a new guest) and opens the store from the main menu,
	/// once its diamond balance has come.</summary>
	static StoreScene OpenStore(Harness h)
	{
		// Runs before Launch so the flags are already false when the new app starts billing.
		NewBilling();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Find<MainMenuScene>().GoToStoreScene();
		Assert.True(h.RunToScene("StoreScene"));
		// The balance text holds a placeholder until the server's reply arrives. Waiting here
		// keeps later diamond asserts from reading that placeholder.
		Assert.True(h.Run(() => Diamonds(h) != "Loading..."));
		return h.Find<StoreScene>();
	}

	/// <summary>BillingManager sets billing up once per process, and each test's app is a new start of it.
	/// The plug-in's settings asset lists the store's products.</summary>
	static void NewBilling()
	{
		// The two private static flags are set back to false through reflection. If either field
		// name changes, GetField returns null and SetValue throws.
		foreach (string f in new[] { "ListnersAdded", "_isManagedProductsInited" })
			typeof(BillingManager).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		// The product IDs are taken from the keys of DiamondDataManager's table, so the plug-in
		// knows every diamond pack the store lists.
		AndroidNativeSettings.Instance.InAppProducts = DiamondDataManager.data.Keys.ToList();
	}

	static string Diamonds(Harness h) { return h.Find<DiamondDisplay>().GetComponent<Text>().text; }

	static string Coins(Harness h) { return h.Find<ProfileObject>().InHandMoney.text; }

	static string Notice(Harness h)
	{
		// Refusals and purchase results may show up a few frames later, so the popup is waited for
		// before its text is read.
		Assert.True(h.Run(() => h.Find<NotificationPopup>() != null));
		return h.Find<NotificationPopup>().NotificationText.text;
	}

	[Fact]
	public void AGuestIsAskedToSignInInsteadOfBuying()
	{
		using var h = new Harness();
		StoreScene store = OpenStore(h);
		Action[] buys = {
			store.BuyCoin_Click, store.BuyDiamond_Click, store.CapsagirlsInStore[0].BuyCapsaGirl_Click, store.GameItemInStore[0].buyItem,
			() => { store.PropertiesInStore[0].ShowPropertyPopup(); h.Find<PropertyPopup>().BuyProperty(); },
			() => { store.PropertiesInStore[0].ShowPropertyPopup(); h.Find<PropertyPopup>().GiftPropertyToFriends(); },
		};
		// Every buy path must stop at the sign-in question. The question is hidden after each
		// check so the next path opens a fresh one.
		foreach (Action buy in buys)
		{
			buy();
			Assert.Equal("You need to sign in first.", h.Find<QuestionPopup>().NotificationText.text);
			h.Find<QuestionPopup>().Hide();
		}
		// Answering yes on the coin purchase leads to the sign-in popup. After the wait, the guest
		// (the player at key 1) still has 500 diamonds and 100K coins, so none of the six paths
		// charged anything.
		buys[0]();
		h.Find<QuestionPopup>().Yes_Click();
		Assert.NotNull(h.Find<SignInPopup>());
		h.Wait(1);
		Assert.Equal(500, h.Server.World.Players[1].Diamonds);
		Assert.Equal("100K", Coins(h));
	}

	[Fact]
	public void CoinsAreBoughtWithDiamondsAtTheDiscountedPrice()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		Assert.Equal("500", Diamonds(h));
		store.StoreTabs[0].ActivateStore();
		// The purchase below uses the pack selected here.
		store.CoinsInStore[2].OnClick();
		Assert.Equal("Buy 1M coins now! Save 10%!", store.coinsStoreDescriptions.text);
		store.BuyCoin_Click();
		// The third pack costs 90 diamonds, so 500 becomes 410. It adds 1M coins to the 100K
		// start, which shows as 1.10M.
		Assert.True(h.Run(() => Diamonds(h) == "410" && Coins(h) == "1.10M"));
		Assert.Equal(410, p.Diamonds);
	}

	[Fact]
	public void APurchaseWithTooFewDiamondsIsRefused()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		// Five diamonds is below the price of the pack BuyCoin_Click buys. The server refuses, and
		// neither the diamonds nor the 100000 coins change.
		p.Diamonds = 5;
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.BuyCoin_Click();
		Assert.Equal("You don't have enough diamonds.", Notice(h));
		Assert.Equal(5, p.Diamonds);
		Assert.Equal(100000, p.InHandMoney);
	}

	[Fact]
	public void APaidGooglePlayPurchaseIsConsumedAndItsDiamondsCredited()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		// Picks the 50-diamond pack by its data ID among the active store objects.
		Engine.ActiveComponents<StoreDiamondObject>().First(d => d.data.ID == "diamond_50").OnClick();
		// This static flag makes the test purchase succeed. The finally block clears it even when
		// an assert fails, so later tests get the cancelled path again.
		AndroidInAppPurchaseManager.TestPurchasesSucceed = true;
		try
		{
			store.BuyDiamond_Click();
			Assert.Equal("Diamonds 50 have been added to your account.", Notice(h));
		}
		finally
		{
			AndroidInAppPurchaseManager.TestPurchasesSucceed = false;
		}
		// 500 plus 50 diamonds gives 550, and coins go from 100K to 150K. The empty inventory
		// shows the purchase was consumed rather than left pending.
		Assert.True(h.Run(() => Diamonds(h) == "550" && Coins(h) == "150K"));
		Assert.Empty(AndroidInAppPurchaseManager.instance.inventory.purchases);
		h.Find<NotificationPopup>().OnClick();
		// Closing the notice also removes the loading overlay that was shown while the purchase
		// ran.
		Assert.DoesNotContain(Engine.ActiveObjects(), o => o.name == "_diamondVoucherLoading");
	}

	[Fact]
	public void AnUnpaidGooglePlayPurchaseEndsInTheFailureNotice()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		// With the flag off, the purchase comes back cancelled. The overlay stays up until the
		// failure notice is closed.
		store.BuyDiamond_Click();
		Assert.Contains(Engine.ActiveObjects(), o => o.name == "_diamondVoucherLoading");
		Assert.Equal("Failed : 1 User canceled.", Notice(h));
		h.Find<NotificationPopup>().OnClick();
		Assert.DoesNotContain(Engine.ActiveObjects(), o => o.name == "_diamondVoucherLoading");
		Assert.Equal(500, p.Diamonds);
	}

	[Fact]
	public void DiamondsBoughtOutsideGooglePlayAreRefused()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		OpenStore(h);
		// Both routes outside Google Play, a direct diamond request and an iOS receipt, get the
		// same refusal and leave the 500 diamonds untouched.
		foreach (Action buy in new Action[] { () => ServerManager.Instance.RequestBuyingDiamond("50"), () => ServerManager.Instance.IOSInApp("receipt", "diamond_50") })
		{
			buy();
			Assert.Equal("This purchase could not be completed.", Notice(h));
			h.Find<NotificationPopup>().OnClick();
		}
		Assert.Equal(500, p.Diamonds);
	}

	[Fact]
	public void TopUpIsEnabledOnlyWhenTheVoucherKeyHasAllItsCharacters()
	{
		using var h = new Harness();
		StoreScene store = OpenStore(h);
		InputField[] keys = Engine.ActiveComponents<InputField>().Where(k => k.name.StartsWith("_diamondVoucherKeys")).ToArray();
		Button topUp = Engine.ActiveComponents<Button>().Single(b => b.name == "_diamondVoucherTopUpButton");
		// Four fields get five characters and the fifth gets only four, so that one short field
		// keeps the button disabled. Completing it enables the button.
		for (int i = 0; i < 5; i++)
		{
			keys[i].text = i < 4 ? "ABCDE" : "ABCD";
			store.CheckDiamondVoucherKey(keys[i]);
		}
		Assert.False(topUp.enabled);
		keys[4].text = "ABCDE";
		store.CheckDiamondVoucherKey(keys[4]);
		Assert.True(topUp.enabled);
	}

	[Fact]
	public void AVipGirlIsBoughtWithDiamondsForHerDaysAndBonusCoins()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.StoreTabs[1].ActivateStore();
		Assert.Equal("Aerin", store.CapsagirlsInStore[0].txtName.text);
		store.CapsagirlsInStore[0].BuyCapsaGirl_Click();
		// The first girl costs 100 diamonds (500 to 400) and brings 1M bonus coins (100K to
		// 1.10M).
		Assert.True(h.Run(() => Diamonds(h) == "400" && Coins(h) == "1.10M"));
		// Her expiry is stored in Unix seconds under key 1 and lies 30 days ahead. The 60-second
		// slack covers the time between the purchase and this check.
		Assert.InRange(p.Girls[1] - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 30 * 86400 - 60, 30 * 86400);
	}

	[Fact]
	public void AGameItemIsBoughtThroughItsPopupAndGrantsItsBuff()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.StoreTabs[2].ActivateStore();
		store.GameItemInStore.Single(i => i.gameItemID == 1001).buyItem();
		Assert.Equal("Buy Room Pass x5 (5 Days) for 20 diamonds?", h.Find<BuyItemPopup>().buyConent.text);
		h.Find<BuyItemPopup>().OnOk();
		// 20 diamonds are taken (500 to 480), and the client's buff list gains buff 11.
		Assert.True(h.Run(() => Diamonds(h) == "480" && ServerManager.Instance.playerBuffList.buffData.ContainsKey(11)));
		// The server stores the buff's end as text that starts with a yyyy-MM-dd date. It is
		// compared here with five days from now in local time.
		Assert.Equal(DateTime.Now.AddDays(5).ToString("yyyy-MM-dd"), p.Buffs[11].Substring(0, 10));
	}

	[Fact]
	public void APropertyIsBoughtWithCoinsOrWithDiamonds()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		p.InHandMoney = 1000000;
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.StoreTabs[2].ActivateStore();
		store.PropertiesTabs[1].ActivateWindow();
		store.PropertiesInStore.Single(i => i.propertyID == 1).ShowPropertyPopup();
		Assert.Equal("Buy for 300,000 Coins", h.Find<PropertyPopup>().txtPrice.text);
		h.Find<PropertyPopup>().BuyProperty();
		// 1,000,000 coins minus the 300,000 price leaves 700K.
		Assert.True(h.Run(() => Coins(h) == "700K"));
		store.PropertiesInStore.Single(i => i.propertyID == 3).ShowPropertyPopup();
		Assert.Equal("Buy for 300 Diamonds", h.Find<PropertyPopup>().txtPrice.text);
		h.Find<PropertyPopup>().BuyProperty();
		// 300 diamonds take 500 down to 200. The diamond-priced property also adds 1M bonus coins,
		// so 700K becomes 1.70M. Each property count ends at 1.
		Assert.True(h.Run(() => Diamonds(h) == "200" && Coins(h) == "1.70M"));
		Assert.Equal(1, p.Properties[1]);
		Assert.Equal(1, p.Properties[3]);
	}

	[Fact]
	public void APropertyWithTooFewCoinsIsRefused()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		// Property 2 can't be afforded with the starting 100000 coins, so the server refuses and
		// stores no property.
		store.PropertiesInStore.Single(i => i.propertyID == 2).ShowPropertyPopup();
		h.Find<PropertyPopup>().BuyProperty();
		Assert.Equal("You don't have enough coins.", Notice(h));
		Assert.Empty(p.Properties);
		Assert.Equal(100000, p.InHandMoney);
	}

	/// <summary>
	/// Makes a second e-mail account with a nickname and adds each player to the other's friend
	/// list, so the friendship holds from either side.
	/// </summary>
	static GameServer.Player Friend(Harness h, GameServer.Player p)
	{
		GameServer.Player f = Member(h, "bob@example.com");
		f.Nickname = "Bob";
		p.Friends.Add(f.PlayerID);
		f.Friends.Add(p.PlayerID);
		return f;
	}

	[Fact]
	public void APropertyIsBoughtAsAGiftForAFriend()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		GameServer.Player bob = Friend(h, p);
		p.InHandMoney = 1000000;
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.PropertiesInStore.Single(i => i.propertyID == 31).ShowPropertyPopup();
		h.Find<PropertyPopup>().GiftPropertyToFriends();
		Assert.True(h.Run(() => h.Find<GiftFriendObject>() != null));
		Assert.Equal("Bob", h.Find<GiftFriendObject>().friendsName.text);
		h.Find<GiftFriendObject>().SelectFriends();
		h.Find<GiftToFriendPopup>().BuyToFriend_Click();
		// The sender pays: 1,000,000 minus 200,000 leaves 800K. The property goes into the
		// friend's gifts and not into the sender's own properties.
		Assert.True(h.Run(() => Coins(h) == "800K"));
		GameServer.Gift gift = Assert.Single(bob.Gifts);
		Assert.Equal((p.PlayerID, 1, 31), (gift.SenderID, gift.GiftType, gift.Value));
		Assert.Empty(p.Properties);
		// A diamond price shows without the coin price of the item before.
		store.PropertiesInStore.Single(i => i.propertyID == 33).ShowPropertyPopup();
		h.Find<PropertyPopup>().GiftPropertyToFriends();
		Assert.False(h.Find<GiftToFriendPopup>().txtPriceCoins.gameObject.activeInHierarchy);
		// An item with no bonus coins shows no bonus text of the item before.
		store.PropertiesInStore.Single(i => i.propertyID == 31).ShowPropertyPopup();
		h.Find<PropertyPopup>().GiftPropertyToFriends();
		Assert.False(h.Find<GiftToFriendPopup>().txtBonus.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AGiftWithNoFriendChosenIsRefused()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		GameServer.Player bob = Friend(h, p);
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		store.PropertiesInStore.Single(i => i.propertyID == 31).ShowPropertyPopup();
		h.Find<PropertyPopup>().GiftPropertyToFriends();
		Assert.True(h.Run(() => h.Find<GiftFriendObject>() != null));
		// Confirming without selecting a friend gives a notice. The wait lets any late server
		// reply land before the test checks that nothing was sent or charged.
		h.Find<GiftToFriendPopup>().BuyToFriend_Click();
		Assert.Equal("Please choose a friend.", Notice(h));
		h.Wait(1);
		Assert.Empty(bob.Gifts);
		Assert.Equal(100000, p.InHandMoney);
	}

	[Fact]
	public void APlayerWithNoFriendsIsToldSoWhenGivingAGift()
	{
		using var h = new Harness();
		SaveLogin(Member(h));
		StoreScene store = OpenStore(h);
		store.PropertiesInStore.Single(i => i.propertyID == 31).ShowPropertyPopup();
		h.Find<PropertyPopup>().GiftPropertyToFriends();
		GiftToFriendPopup popup = h.Find<GiftToFriendPopup>();
		// With no friends, the popup shows its description and message and hides its loading
		// circle.
		Assert.True(h.Run(() => popup.description.gameObject.activeSelf));
		Assert.Contains("You have no friends to send gifts to.", h.Texts());
		Assert.False(popup.LoadingCircle.activeSelf);
	}

	[Fact]
	public void TheLimitedOfferCountsDownAndItsUnpaidPurchaseFails()
	{
		using var h = new Harness();
		// The limited offer is reached from the main menu, so billing is reset here directly
		// instead of through OpenStore.
		NewBilling();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		// The offer's time comes with the special event numbers (another job); the test sets it as their reply would.
		SpecialEvetButtonList.specialEventData = new SpecialEventData { BankruptSpecialOffer = true, SpecialOfferTimeLeft = 90 };
		try
		{
			h.Find<MainMenuScene>().LimitedOffer_Click();
			LimitedOfferPopup offer = h.Find<LimitedOfferPopup>();
			Assert.Equal("Get 100 diamonds (worth 1M coins) plus 1M bonus coins!", offer.DescriptionText.text);
			// 90 seconds left shows as 1m 29s, and a couple of seconds later as 1m 27s. The
			// countdown starts one second below the given time and ticks on its own.
			Assert.Equal("Offer ends in 1m 29s", offer.NotificationText.text);
			Assert.True(h.Run(() => offer.NotificationText.text == "Offer ends in 1m 27s", 3));
			offer.BuyNow_Click();
			Assert.Equal("Failed : 1 User canceled.", Notice(h));
		}
		finally
		{
			// Puts back an empty SpecialEventData so the static offer data can't carry over into
			// other tests.
			SpecialEvetButtonList.specialEventData = new SpecialEventData();
		}
	}

	[Fact]
	public void TheStoreShowsThePlayersDiamondsFromTheBalancePage()
	{
		using var h = new Harness();
		GameServer.Player p = Member(h);
		p.Diamonds = 1234;
		SaveLogin(p);
		StoreScene store = OpenStore(h);
		// Thousands separators are shown: 1234 appears as 1,234.
		Assert.Equal("1,234", Diamonds(h));
		p.Diamonds = 34;
		// displayDiamond reads the balance again, so the changed value 34 appears without
		// reopening the store.
		store.displayDiamond();
		Assert.True(h.Run(() => Diamonds(h) == "34"));
	}

	[Fact]
	public void TabsSubTabsScrollingAndTheBackKey()
	{
		using var h = new Harness();
		StoreScene store = OpenStore(h);
		// The store opens on tab 3, with the diamond info visible and the game items and coin text
		// hidden.
		Assert.True(store.StoreTabs[3].storeWindow.activeSelf);
		Assert.Equal((true, false, false), (store.diamondInfo.gameObject.activeInHierarchy, store.GameItems.gameObject.activeInHierarchy, store.txtBuyCoins.gameObject.activeInHierarchy));
		store.StoreTabs[0].ActivateStore();
		// Switching to tab 0 shows only its own window and the coin text, with six coin packs and
		// no game items.
		Assert.Equal(new[] { true, false, false, false }, store.StoreTabs.Select(t => t.storeWindow.activeSelf));
		Assert.Equal((false, false, true), (store.diamondInfo.gameObject.activeInHierarchy, store.GameItems.gameObject.activeInHierarchy, store.txtBuyCoins.gameObject.activeInHierarchy));
		Assert.Equal(6, Engine.ActiveComponents<StoreCoinsObject>().Count);
		Assert.Empty(Engine.ActiveComponents<GameItemsStoreObject>());
		store.StoreTabs[2].ActivateStore();
		store.PropertiesTabs[3].ActivateWindow();
		// Each property sub-tab shows only its own list.
		Assert.Equal(new[] { false, false, false, true, false }, store.allPropertyStoreTypes.Select(t => t.gameObject.activeSelf));
		store.PropertiesTabs[0].ActivateWindow();
		store.MovePropertyRight(0);
		// One step right moves the list to x -250. A second step leaves it at -250, so scrolling
		// stops at that end, and a step left brings it back to 0.
		Assert.True(h.Run(() => store.allPropertyStoreTypes[0].anchoredPosition.x == -250));
		store.MovePropertyRight(0);
		h.Wait(1);
		Assert.Equal(-250, store.allPropertyStoreTypes[0].anchoredPosition.x);
		store.MovePropertyLeft(0);
		Assert.True(h.Run(() => store.allPropertyStoreTypes[0].anchoredPosition.x == 0));
		// Escape acts as the back key and returns to the main menu.
		Input.SimulateKeyDown(KeyCode.Escape);
		Assert.True(h.RunToScene("MainMenuScene"));
	}
}

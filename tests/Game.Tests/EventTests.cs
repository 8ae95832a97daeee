/*
 * Drives the game client end to end through a Harness and its in-process server to check the main
 * menu's event features. These are the gift and buff buttons, free coins and the limited offer,
 * the daily spin wheel, the news web view, popups, the tutorial, server announcements and the push
 * key sent at login. Each test builds its own Harness in a using block and either seeds the
 * server's player through MainMenuAfter or simply launches. It then polls with Run until a UI
 * condition holds and asserts on found components, shown texts and the server's player record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using GamePlayer = GameServer.Player;

public class EventTests
{
	/// <summary>
	/// Reads the World's player keyed 1, which these tests treat as the launched client's own
	/// account.
	/// </summary>
	static GamePlayer Me(Harness h) { return h.Server.World.Players[1]; }

	/// <summary>
	/// The tests read slot 0 with gifts, slot 1 with the limited offer, slot 2 with the daily spin
	/// and slot 3 with free coins.
	/// </summary>
	static GameObject[] Buttons(Harness h) { return h.Find<SpecialEvetButtonList>().buttons; }

	/// <summary>
	/// First throws when no active ToggleValue has that name, so this is only called while the
	/// popup holding the toggle is open.
	/// </summary>
	static ToggleValue Toggle(string name) { return Engine.ActiveComponents<ToggleValue>().First(t => t.name == name); }

	static string Announce(Harness h, string text)
	{
		// The text is spliced into the JSON as it stands, so callers pass text without quotes or
		// backslashes.
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = "{\"Text\":\"" + text + "\"}" });
		// Blocks on both tasks and returns the response body, which the announcement test compares
		// with a JSON count of players.
		return new HttpClient().PostAsync(h.Server.HttpURL + "/Announce", form).Result.Content.ReadAsStringAsync().Result;
	}

	[Fact]
	public void EventButtonsShowGiftsAndActiveBuffsAndTheIconBadgeCountsTheGifts()
	{
		using var h = new Harness();
		h.MainMenuAfter(p => {
			p.Gifts.Add(new GameServer.Gift { GiftID = 1, Value = 1000 });
			p.Gifts.Add(new GameServer.Gift { GiftID = 2, Value = 1000 });
			// The buff's expiry is stored as a formatted local time five hours ahead. By the time
			// the menu shows it, just under five hours remain, and the item shows whole hours,
			// hence 4h below.
			p.Buffs[GameServer.World.BuffJump] = DateTime.Now.AddHours(5).ToString("yyyy-MM-dd HH:mm:ss");
		});
		Assert.True(h.Run(() => h.Find<ItemUseObj>() != null && Buttons(h)[0].activeSelf));
		Assert.Equal("Room Pass", h.Find<ItemUseObj>().itemName.text);
		Assert.True(h.Run(() => h.Find<ItemUseObj>().itemTime.text == "4h"));
		// The gift count, two, is shown as text.
		Assert.Contains("2", h.Texts());
		Assert.Equal(new[] { true, false, true, false }, Buttons(h).Select(b => b.activeSelf));
		// The icon badge is set to the number of gifts, two here.
		Assert.Equal(2, AndroidJavaObject.IconBadge);
	}

	[Fact]
	public void ABankruptPlayerIsOfferedFreeCoinsOnceADayThenTheLimitedOffer()
	{
		using var h = new Harness();
		// 5000 coins is below the 10,000 limit named in the refusal message further down.
		h.MainMenuAfter(p => p.InHandMoney = 5000);
		Assert.True(h.Run(() => h.Find<FreeChargePopup>() != null));
		h.Find<FreeChargePopup>().GetCoins_Click();
		// 5000 plus the 50,000 free coins gives 55,000, displayed as 55K, and the free-coins
		// button is hidden afterwards.
		Assert.True(h.Run(() => h.Texts().Contains("55K") && !Buttons(h)[3].activeSelf));
		Assert.Equal(55000, Me(h).InHandMoney);

		// Entering the menu again with 5000 coins on the same day offers the limited offer instead
		// of free coins.
		h.MainMenuAfter(p => p.InHandMoney = 5000);
		Assert.True(h.Run(() => h.Find<LimitedOfferPopup>() != null && Buttons(h)[1].activeSelf));
		Assert.Null(h.Find<FreeChargePopup>());
		Assert.False(Buttons(h)[3].activeSelf);
	}

	[Fact]
	public void FreeCoinsAreRefusedToAPlayerWhoIsNotBankrupt()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Find<MainMenuScene>().FreeCoin_Click();
		h.Find<FreeChargePopup>().GetCoins_Click();
		Assert.True(h.Run(() => h.Find<NotificationPopup>() != null));
		Assert.Equal("Free coins are only for players with fewer than 10,000 coins.", h.Find<NotificationPopup>().NotificationText.text);
		// A new account's 100,000 coins stay unchanged after the refusal.
		Assert.Equal(100000, Me(h).InHandMoney);
	}

	[Fact]
	public void ALeftSwipeSpinsTheWheelToTheServersPrizeWhichIsCredited()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => Buttons(h)[2].activeSelf));
		h.Find<MainMenuScene>().DailySpin_Click();
		SpinPopup spin = h.Find<SpinPopup>();
		spin.ChangePrizeList(Toggle("Toggle_Yesterday"));
		h.Wait(0.1f);
		Assert.Contains("These were yesterday's prizes.", h.Texts());
		// The yesterday list shows no swipe controller, so the wheel cannot be spun from it.
		Assert.Null(h.Find<SpinSwipeController>());
		spin.ChangePrizeList(Toggle("Toggle_Today"));
		h.Wait(0.1f);

		SpinSwipeController swipe = h.Find<SpinSwipeController>();
		swipe.OnBeginDrag(new PointerEventData());
		h.Wait(0.2f);
		// A press at x 700 released at x 300 at the same height is a 400-pixel leftward swipe.
		swipe.OnEndDrag(new PointerEventData { pressPosition = new Vector2(700, 300), position = new Vector2(300, 300) });
		Assert.True(h.Run(() => h.Find<SpinResultPopup>() != null, 60));
		// The win is whatever the server credited above the 100,000 starting coins.
		long won = Me(h).InHandMoney - 100000;
		Assert.Contains(string.Format("{0:N0}", won), h.Texts());
		h.Find<SpinResultPopup>().Hide(false);
		Assert.True(h.Run(() => h.Texts().Contains(CapsaUtilities.ConvertDisplayNumber(100000 + won))));
		// Opened again and closed without a spin: the prize is not credited twice.
		h.Find<MainMenuScene>().DailySpin_Click();
		h.Find<SpinPopup>().Hide();
		Assert.Equal(100000 + won, ServerManager.Instance.PlayerData.InHandMoney);
	}

	[Fact]
	public void WithNoSpinLeftTheWheelStaysStillAndTheServerRefusesASpin()
	{
		using var h = new Harness();
		// Today's spins used already equal the daily limit, so no spin is left.
		h.MainMenuAfter(p => { p.SpinDay = DateTime.Today; p.DailySpinUsage = GameServer.World.DailySpins; });
		h.Wait(2);
		Assert.False(Buttons(h)[2].activeSelf);
		h.Find<MainMenuScene>().DailySpin_Click();
		h.Wait(1);
		Assert.Null(h.Find<SpinSwipeController>());
		Assert.Equal(SpinSwipeController.AnimationSpeedState.STOP, h.Find<WheelRotator>().spinSpeedType);

		// The request is made directly despite the still wheel; the popup closes and neither
		// side's coins change.
		h.Find<SpinPopup>().RequestDailySpinResult();
		Assert.True(h.Run(() => h.Find<SpinPopup>() == null));
		Assert.Equal(100000, Me(h).InHandMoney);
		Assert.Equal(100000, ServerManager.Instance.PlayerData.InHandMoney);
	}

	[Fact]
	public void TheNewsPageLoadsAndDontShowTodayKeepsItClosedUntilTheNextDay()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => h.Find<UniWebView>() != null && h.Find<UniWebView>().Visible));
		// The page carries the todayshow link that the next line follows.
		Assert.Contains("uniwebview://todayshow", h.Find<UniWebView>().PageText);
		h.Find<UniWebView>().Navigate("uniwebview://todayshow");
		Assert.True(h.Run(() => h.Find<WebViewPopup>() == null));

		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Wait(3);
		Assert.Null(h.Find<WebViewPopup>());

		DateTime yesterday = DateTime.Now.AddDays(-1);
		// The stored day is month times 100 plus day, so yesterday as the fifth of March gives
		// 305. It no longer matches today, and the page opens again.
		PlayerPrefs.SetInt("WEBVIEWSHOW", yesterday.Month * 100 + yesterday.Day);
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => h.Find<WebViewPopup>() != null));
	}

	[Fact]
	public void TheNewsPageGetsANicknameWithAQuoteAsTextAndALinksAddressWhole()
	{
		using var h = new Harness();
		TextWriter console = Console.Out;
		var log = new StringWriter();
		// The web view's log lines go to the console. Output is captured here and restored in
		// finally, even when an assertion throws.
		Console.SetOut(log);
		try
		{
			h.MainMenuAfter(p => p.Nickname = "O'Neill");
			Assert.True(h.Run(() => h.Find<UniWebView>() != null && h.Find<UniWebView>().Visible && log.ToString().Contains("O'Neill")));
			// The url parameter holds percent-encoded separators that must be decoded, and the
			// whole remainder must be kept as one address.
			h.Find<UniWebView>().Navigate("uniwebview://openbrowser?url=www.example.com/out%3Fto%3Dhttp://other.example/page");
			h.Wait(0.2f);
		}
		finally { Console.SetOut(console); }
		string[] lines = log.ToString().Split('\n').Select(l => l.TrimEnd()).ToArray();
		const string call = "Log: UniWebView script: getplayerinfo(";
		string script = lines.Last(l => l.StartsWith(call));
		// The page's function gets one string, the nickname its fourth field.
		string message = JsonConvert.DeserializeObject<string>(script.Substring(call.Length, script.Length - call.Length - 1));
		// Fields in the message are separated by the double bar.
		Assert.Equal("O'Neill", message.Split("||")[3]);
		Assert.Contains("OpenURL: http://www.example.com/out?to=http://other.example/page", lines);
	}

	[Fact]
	public void HidingAllPopupsButOneKeepsThatOneOpen()
	{
		// ShowNews set to 0 keeps the news page from opening, so only the two popups opened below
		// are shown.
		using var h = new Harness(o => o.ShowNews = 0);
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Find<MainMenuScene>().ShowSettingsPopup();
		h.Find<MainMenuScene>().Tutorial_Click();
		PopupManager.HideAllPopups("SettingsPopup");
		Assert.True(PopupManager.isShowPopups("SettingsPopup"));
		Assert.False(PopupManager.isShowPopups("TutorialPopup"));
	}

	[Fact]
	public void TheTutorialPagesTurnToTheHandRankingsAndBack()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Find<MainMenuScene>().Tutorial_Click();
		TutorialPopup tutorial = h.Find<TutorialPopup>();
		// Four right turns reach page 4, each followed by 0.6 s of waiting for the page turn to
		// finish.
		for (int i = 0; i < 4; i++)
		{
			tutorial.RightButton_Click();
			h.Wait(0.6f);
		}
		Assert.Equal(4, tutorial.CurrentPage.PageNumber);
		Assert.Equal("Hand Rankings", tutorial.Title.text);
		tutorial.LeftButton_Click();
		h.Wait(0.6f);
		Assert.Equal(3, tutorial.CurrentPage.PageNumber);
		Assert.Equal("How to Play", tutorial.Title.text);
	}

	[Fact]
	public void AnAnnouncementAndTheAnnouncedMaintenanceNoticeShowOnTheMainMenu()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		h.Wait(1);
		// The endpoint answers with the number of players the announcement reached, one here.
		Assert.Equal("{\"Players\":1}", Announce(h, "Servers restart at ten."));
		Assert.True(h.Run(() => h.Find<ServerAnnouncementPopup>()?.AnnouncementText.text == "Servers restart at ten."));
		// Ten seconds pass so that part of the first announcement's time has run out before the
		// second arrives.
		h.Wait(10);
		Announce(h, "[MAINTENANCE] Down from ten to eleven.");
		// The maintenance tag is not part of the shown text.
		Assert.True(h.Run(() => h.Find<ServerAnnouncementPopup>()?.AnnouncementText.text == "Down from ten to eleven."));
		// The second gets its full time, past the end of the first one's.
		h.Wait(14);
		Assert.NotNull(h.Find<ServerAnnouncementPopup>());
	}

	[Fact]
	public void EachLoginCarriesThePushRegistrationId()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.False(string.IsNullOrEmpty(Me(h).PushKey));
		Assert.Equal(ServerManager.Instance.gcmKey, Me(h).PushKey);

		// With the server's stored key cleared, logging in again sets it back, so the key is sent
		// on every login.
		h.MainMenuAfter(p => p.PushKey = null);
		Assert.Equal(ServerManager.Instance.gcmKey, Me(h).PushKey);
	}
}

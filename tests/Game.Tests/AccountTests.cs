/*
 * Drives the game's account flows end to end against a local game server whose world the code can
 * read directly. Each test builds a Harness, launches to the main menu as a guest, then calls
 * scene and popup handlers itself, types into their private fields, and waits with Run or
 * RunToScene for the expected text, scene or server state. Assertions compare what the screen
 * shows with the server's player records, such as coins, login types and player counts. Provider
 * accounts are given through process-wide environment variables, so the test that sets them clears
 * them and signs out of both providers in a finally block.
 */
using System;
using System.Linq;
using System.Net;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

public class AccountTests
{
	/// <summary>
	/// Waits for the menu with a larger limit than later calls pass, then until PlayerData is set,
	/// so every test begins with a known player.
	/// </summary>
	static Harness AtMainMenu()
	{
		var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene", 60));
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData != null));
		return h;
	}

	/// <summary>
	/// Signing out restarts the game at Launcher and comes back to the menu. The flow counts as
	/// done only once the new player's nickname is on screen.
	/// </summary>
	static void SignOut(Harness h)
	{
		h.Find<ProfileObject>().OnClick();
		Assert.True(h.RunToScene("ProfileScene"));
		h.Find<ProfileScene>().SignOutClick();
		h.Find<SignOutPopup>().SignOutClick();
		Assert.True(h.RunToScene("Launcher"));
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => h.Texts().Contains(ServerManager.Instance.PlayerData.Nickname)));
	}

	[Fact]
	public void SignInChecksItsFieldsShowsAWrongPasswordAndASignOutForgetsTheRememberedAccount()
	{
		using var h = AtMainMenu();
		GameServer.Player account = h.Account("player1", "secret1");
		h.Find<MainMenuScene>().Trial();
		var popup = h.Find<SignInPopup>();
		// Empty fields are checked without the server, so their messages are asserted at once. The
		// wrong password needs Run because its message waits on a server answer.
		popup.OnSignIn();
		Assert.Contains("Please enter your ID.", h.Texts());
		Type(popup, "_ID", "player1");
		popup.OnSignIn();
		Assert.Contains("Please enter your password.", h.Texts());
		Type(popup, "_password", "wrong1");
		popup.OnSignIn();
		Assert.True(h.Run(() => h.Texts().Contains("The ID or password is not correct.")));

		Type(popup, "_password", "secret1");
		// Remember is switched on, yet after the sign-out the player differs from the account:
		// signing out forgets the remembered login.
		Field<Toggle>(popup, "_rememberAcountToggle").isOn = true;
		popup.OnSignIn();
		Assert.True(h.Run(() => h.Find<SignInPopup>() == null && ServerManager.Instance.PlayerData.LoginID == "player1"));

		SignOut(h);
		Assert.NotEqual(account.PlayerID, ServerManager.Instance.PlayerID);
	}

	[Fact]
	public void SignOutWithNothingRememberedStartsAFreshGuest()
	{
		using var h = AtMainMenu();
		SignOut(h);
		// Guest2, and two players in the world, because the sign-out created a second guest next
		// to the one made at launch.
		Assert.Equal("Guest2", ServerManager.Instance.PlayerData.Nickname);
		Assert.Equal(2, h.Server.World.Players.Count);
	}

	[Fact]
	public void AGuestSignsUpThroughThePromptKeepsItsCoinsWithTheBonusAndSignsInLater()
	{
		using var h = AtMainMenu();
		// An existing account gives the duplicate-ID check something to find.
		h.Account("taken1", "secret1");
		h.Find<MainMenuScene>().SignUp_Click();
		h.Find<ForceSignUpPopup>().SignUp_Click();
		var popup = h.Find<SignUpPopup>();
		Type(popup, "_ID", "abc");
		Type(popup, "_password", "secret2");
		Type(popup, "_email", "me@example.com");
		popup.OnSignUp();
		Assert.Contains("Your ID needs at least 6 characters.", h.Texts());
		Type(popup, "_ID", "taken1");
		popup.OnSignUp();
		Assert.True(h.Run(() => h.Texts().Contains("This ID is already taken.")));

		Type(popup, "_ID", "newbie1");
		Field<Toggle>(popup, "_female").isOn = true;
		popup.OnSignUp();
		Assert.True(h.Run(() => h.Find<ReferralPopup>() != null && h.Texts().Contains("150K")));
		GameServer.Player me = h.Server.World.Players[1];
		// Players[1] is this session's player, the same record the guest was, now an email
		// account. Gender 1 follows the _female toggle, and its 150000 coins match the 150K shown.
		Assert.Equal(("Email", "newbie1", 1, 150000L), (me.LoginType, me.LoginID, me.Gender, me.InHandMoney));

		// The relaunch signs in as newbie1 without creating a guest, so the count stays at 2 with
		// taken1.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData.LoginID == "newbie1"));
		Assert.Equal(2, h.Server.World.Players.Count);
	}

	[Fact]
	public void AReferralCodeOfAnotherPlayerPaysBothOnceAndAnUnknownOneIsRefused()
	{
		using var h = AtMainMenu();
		GameServer.Player friend = h.Server.World.CreateGuest();
		GameServer.Player me = h.Server.World.Players[1];
		var popup = (ReferralPopup)PopupManager.ShowPopup("ReferralPopup");
		// A code that belongs to no player, so the server refuses it.
		Type(popup, "ReferralCodeInputField", "X000Y000");
		popup.SendReferralCode();
		Assert.True(h.Run(() => h.Texts().Contains("This referral code is not valid.")));

		Type(popup, "ReferralCodeInputField", GameServer.World.ReferralCode(friend));
		popup.SendReferralCode();
		Assert.True(h.Run(() => h.Texts().Contains("Referral code accepted!") && h.Texts().Contains("120K")));
		// Both the new player and the owner of the code end at 120000, matching the 120K on
		// screen.
		Assert.Equal((120000L, 120000L), (me.InHandMoney, friend.InHandMoney));

		popup = (ReferralPopup)PopupManager.ShowPopup("ReferralPopup");
		Type(popup, "ReferralCodeInputField", GameServer.World.ReferralCode(friend));
		popup.SendReferralCode();
		Assert.True(h.Run(() => h.Texts().Contains("You have already entered a referral code.")));
		// A second entry is refused and the friend's balance is unchanged, so the code pays only
		// once.
		Assert.Equal(120000L, friend.InHandMoney);
	}

	[Fact]
	public void FacebookAndGoogleSignInCancelledOrMadeFromTheGuestAndTheNextStartUsesTheProvider()
	{
		using var h = AtMainMenu();
		try
		{
			h.Find<MainMenuScene>().Trial();
			h.Find<SignInPopup>().FacebookLogin();
			// With no FACEBOOK_ACCOUNT set the login is cancelled: the popup stays and player 1 is
			// still a guest.
			h.Wait(1);
			Assert.NotNull(h.Find<SignInPopup>());
			Assert.Equal("Guest", h.Server.World.Players[1].LoginType);

			Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", "1234567890:Jane:Doe:female");
			h.Find<SignInPopup>().FacebookLogin();
			Assert.True(h.Run(() => h.Find<SignInPopup>() == null && h.Texts().Contains("200K")));
			Assert.Equal("Facebook", h.Server.World.Players[1].LoginType);
			h.Launch();
			Assert.True(h.RunToScene("MainMenuScene"));
			Assert.True(h.Run(() => ServerManager.Instance.PlayerData.LoginType == "Facebook"));
			// Only one player remains after the relaunch, so the Facebook login turned the guest
			// into that account rather than adding a player.
			Assert.Single(h.Server.World.Players);

			Environment.SetEnvironmentVariable("GOOGLE_ACCOUNT", "108765:Jim:Roe:jim@example.com:male");
			h.Find<MainMenuScene>().Trial();
			h.Find<SignInPopup>().OnSignUp();
			h.Find<SignUpPopup>().RegisterWithGoogle();
			Assert.True(h.Run(() => h.Find<ReferralPopup>() != null && ServerManager.Instance.PlayerData.LoginType == "Google"));
			Assert.Equal("108765", ServerManager.Instance.PlayerData.LoginID);
			Assert.Equal(AccountType.GoogleAccount, ServerManager.Instance.accountType);
		}
		finally
		{
			Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null);
			Environment.SetEnvironmentVariable("GOOGLE_ACCOUNT", null);
			FB.Logout();
			GooglePlayConnection.instance.disconnect();
		}
	}

	[Fact]
	public void TheBackKeyAsksBeforeQuitting()
	{
		using var h = AtMainMenu();
		Input.SimulateKeyDown(KeyCode.Escape);
		Assert.True(h.Run(() => h.Find<ExitPopup>() != null));
		// OnClick closes the popup without quitting. A second Escape must open it again.
		h.Find<ExitPopup>().OnClick();
		Assert.Null(h.Find<ExitPopup>());
		Input.SimulateKeyDown(KeyCode.Escape);
		Assert.True(h.Run(() => h.Find<ExitPopup>() != null));
		h.Find<ExitPopup>().QuitGame();
		Assert.True(h.Run(() => Engine.QuitRequested, 2));
	}

	[Fact]
	public void ComingBackKeepsALiveConnectionAndRestartsFromTheLauncherWhenItIsGone()
	{
		using var h = AtMainMenu();
		// Pausing and refocusing with the connection still alive leaves the game in the menu.
		Engine.SendApplicationPause(true);
		Engine.SendApplicationPause(false);
		Engine.SendApplicationFocus(true);
		h.Wait(1);
		Assert.Equal("MainMenuScene", Engine.SceneName);

		// The address is kept so the master can restart on the same endpoint the client reconnects
		// to.
		IPEndPoint master = IPEndPoint.Parse(h.Server.Master.Address);
		h.Server.Master.Stop();
		Assert.True(h.Run(() => h.Find<RetryConnectionPopup>() != null));
		h.Server.Master.Start(master);
		h.Find<RetryConnectionPopup>().Retry_Click();
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected));
		h.Wait(5);

		h.Server.Master.Stop();
		Assert.True(h.Run(() => h.Find<RetryConnectionPopup>() != null));
		h.Server.Master.Start(master);
		// This time focus returns while the retry popup is open, and the game restarts from
		// Launcher instead of retrying in place.
		Engine.SendApplicationFocus(true);
		Assert.True(h.RunToScene("Launcher"));
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected));
	}

	[Fact]
	public void AFetchWithNoAnswerOffersOnlyToQuit()
	{
		using var h = AtMainMenu();
		h.Server.Stop();
		ServerManager.Instance.GetUserData();
		Assert.True(h.Run(() => h.Find<RetryFetchPopup>() != null));
		h.Find<RetryFetchPopup>().Retry_Click();
		// Checked without Run: the retry on a failed fetch requests the quit at once.
		Assert.True(Engine.QuitRequested);
		h.Server = null;
	}

	[Fact]
	public void TheSameAccountLoggingInElsewhereEndsThisSession()
	{
		using var h = AtMainMenu();
		// The requests of this session end first: after the other login they would end it with an error instead.
		Assert.True(h.Run(() => Engine.PendingRequests == 0));
		GameServer.Player me = h.Server.World.Players[1];
		string session;
		// The world is also used by the server's threads, so the session is started under its
		// lock.
		lock (h.Server.World.Lock)
			session = h.Server.World.StartSession(me);
		var other = new SmartFox();
		// The second client logs in as the same player ID with the session string as password,
		// once its connection is up.
		other.AddEventListener(SFSEvent.CONNECTION, e => other.Send(new LoginRequest(me.PlayerID.ToString(), session, "Capsa")));
		other.Connect("127.0.0.1", h.Server.MasterPort);
		// The second client's events, including the CONNECTION that sends its login, are only
		// dispatched by ProcessEvents, so it is pumped on every check.
		Assert.True(h.Run(() => { other.ProcessEvents(); return h.Find<LoggedOnAnotherDevicePopup>() != null; }));
		Assert.True(h.Run(() => Engine.QuitRequested, 6));
		other.Disconnect();
	}
}

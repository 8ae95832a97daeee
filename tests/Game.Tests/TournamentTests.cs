/*
 * Walks through tournament entry from the main menu. It covers the fee, charged by the time round
 * 1 is dealt, and the move from a round's result to the next round through the Loading scene. It
 * also covers the refusals for guests and for players short of coins. AtMainMenu prepares the
 * server player and opens the tournament scene, and EnterRound1 and Dealt carry a test on to a
 * seated four-player game.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	/// <summary>
	/// The player made at launch sits at key 1 in the server's World.
	/// </summary>
	static GameServer.Player Me(Harness h) { return h.Server.World.Players[1]; }

	/// <summary>The main menu of a player of that kind with those coins, the server's tables on the game's time.</summary>
	static Harness AtMainMenu(string loginType, long coins)
	{
		// The caller's using disposes the returned harness. News is turned off so nothing covers
		// the menu.
		var h = new Harness(o => o.ShowNews = 0).OnGameTime();
		h.MainMenuAfter(p =>
		{
			p.LoginType = loginType;
			p.InHandMoney = coins;
		});
		// Waits until the client sees the changed coins and is connected before opening the
		// tournament.
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData.InHandMoney == coins && ServerManager.Instance.MServer.IsConnected));
		h.Find<MainMenuScene>().Tournament_Click();
		Assert.True(h.RunToScene("TournamentScene"));
		return h;
	}

	/// <summary>Round 1 asked for and confirmed, to the tournament table.</summary>
	static void EnterRound1(Harness h)
	{
		h.Find<TournamentScene>().OnRound1();
		h.Find<TournamentInPopup>().OnOk();
		Assert.True(h.RunToScene("RoomScene"));
	}

	/// <summary>
	/// Waits until the game is playing with four seats whose PlayerID isn't -1.
	/// </summary>
	static bool Dealt(Harness h) { return h.Run(() => GameManager.Instance.IsPlaying && GameManager.Instance.Players.Count(p => p.PlayerID != -1) == 4, 40); }

	[Fact]
	public void ASignedUpPlayerEntersRound1AndPaysTheFeeAsTheGameStarts()
	{
		using var h = AtMainMenu("Email", 250000);
		Assert.True(h.Run(() => h.Find<TournamentScene>().current1Text.text == "0 players"));
		h.Find<TournamentScene>().OnRound1();
		Assert.Equal("Enter round 1 for 100K coins?", h.Find<TournamentInPopup>().contenttext.text);
		h.Find<TournamentInPopup>().OnOk();
		Assert.True(h.RunToScene("RoomScene"));
		Assert.True(h.Run(() => GameManager.Instance.TournamentSign.activeSelf && GameManager.Instance.TournamentRoundText.text == "Round 1"));
		Assert.True(Dealt(h));
		// 250000 minus the 100K fee leaves 150K once the table has been dealt.
		Assert.True(h.Run(() => GameManager.Instance.Players[0].CoinLabel.text == "150K"));
		Assert.Equal(150000, Me(h).InHandMoney);
		Assert.Equal(1, h.Server.World.Rooms.Values.Single().Round);
	}

	[Fact]
	public void ARoundsResultMovesTheTournamentOnAndTheNextRoundIsEnteredThroughLoading()
	{
		using var h = AtMainMenu("Email", 250000);
		EnterRound1(h);
		Assert.True(Dealt(h));
		// Autoplay lets the round finish without input, and either outcome is accepted.
		GameManager.Instance.AutoPlay_Click(true);
		Assert.True(h.Run(() => h.Find<TournamentResultPopup>() != null, 300));
		TournamentResultPopup result = h.Find<TournamentResultPopup>();
		bool won = result.loseORwin;
		Assert.Equal(won ? "You won round 1!" : "You lost in round 1.", won ? result.winMainText.text : result.loseMainText.text);
		GameServer.Player me = Me(h);
		// One tournament has been played. A win raises the round to 1 and adds 400000 to the
		// 150000 left; a loss leaves round 0 and 150000.
		Assert.Equal((1, won ? 1 : 0, 150000 + (won ? 400000 : 0)), (me.TotalTournamentPlay, me.TournamentRound, me.InHandMoney));
		Assert.Equal(me.TournamentRound, ServerManager.Instance.PlayerData.TournamentRound);
		// The room is removed once the round ends.
		Assert.Empty(h.Server.World.Rooms);

		result.OnRoundGoClick();
		Assert.True(h.RunToScene("Loading"));
		Assert.True(h.RunToScene("RoomScene"));
		Assert.True(h.Run(() => GameManager.Instance.TournamentRoundText.text == "Round " + (me.TournamentRound + 1)));
		Assert.Equal(me.TournamentRound + 1, h.Server.World.Rooms.Values.Single().Round);
	}

	[Fact]
	public void AGuestIsAskedToSignIn()
	{
		using var h = AtMainMenu("Guest", 250000);
		h.Find<TournamentScene>().OnRound1();
		// A guest gets the restriction popup and never reaches the entry confirmation.
		Assert.NotNull(h.Find<RestrictPopup>());
		Assert.Null(h.Find<TournamentInPopup>());
	}

	[Fact]
	public void TooFewCoinsForTheRoundPointToTheStore()
	{
		using var h = AtMainMenu("Email", 50000);
		h.Find<TournamentScene>().OnRound1();
		TournamentInPopup popup = h.Find<TournamentInPopup>();
		Assert.Equal("You don't have enough coins to enter the tournament.", popup.contenttext.text);
		// 50000 is below the 100K fee, so the OK button is hidden and only the shop path remains.
		// No room is ever made.
		Assert.False(popup.okBtn.activeSelf);
		popup.OnGotoShop();
		Assert.True(h.RunToScene("StoreScene"));
		Assert.Empty(h.Server.World.Rooms);
	}
}

/*
 * Plays into a real room to check that UngroupAll clears every card group in the local player's
 * hand and that card picking still works afterwards. The server's clock is tied to Unity's
 * Time.time, so its timers follow the game's faster time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What src offers that no issue named.</summary>
public class SweepTests
{
	[Fact]
	public void UngroupAllBreaksEveryGroupInTheHand()
	{
		using var h = new Harness();
		// The server's tables on the game's time, which runs faster than the clock.
		long ms = h.Server.World.Clock();
		float last = 0;
		// Adds the elapsed game time in milliseconds: Time.time moving from 2.0 to 2.5 adds 500.
		// If game time hasn't moved forward, nothing is added, so the clock never goes back. The
		// lock serializes the calls.
		h.Server.World.Clock = () => { lock (h) { ms += Time.time > last ? (long)((Time.time - last) * 1000) : 0; last = Time.time; return ms; } };
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected && ServerManager.Instance.PlayerData != null));
		h.Find<MainMenuScene>().GoToPlayScene();
		Assert.True(h.RunToScene("RoomScene"));
		Assert.True(h.Run(() => GameManager.Instance != null && GameManager.Instance.IsPlaying && GameManager.Instance.Players[0].HandCardObject.Count == 13, 40));
		GameManager gm = GameManager.Instance;
		List<CardObject> cards = gm.Players[0].HandCardObject.Take(4).ToList();

		// Cards 0 and 1, then 2 and 3, are picked and grouped in pairs, which gives two distinct
		// positive group indexes.
		for (int i = 0; i < 4; i += 2)
		{
			cards[i].Card_Click();
			cards[i + 1].Card_Click();
			h.Find<GroupButtonObject>().Group_Click();
		}
		Assert.Equal(2, cards.Select(c => c.GroupIndex).Where(g => g > 0).Distinct().Count());

		gm.UngroupAll();
		Assert.All(gm.Players[0].HandCardObject, c => Assert.Equal(0, c.GroupIndex));
		// Picking one card afterwards leaves exactly that card picked.
		cards[0].Card_Click();
		Assert.Equal(new[] { cards[0] }, gm.PickedCards);
	}
}

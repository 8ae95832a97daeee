/*
 * Drives the app from a fresh launch and checks where the start sequence ends. It can reach the
 * main menu, stop at a maintenance message, stop at a forced version notice or let an optional one
 * be skipped, or wait at a reconnect popup until the server appears. Each test builds its own
 * Harness with server options and disposes it through using.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGuestReachesMainMenuAndTheNextStartLogsTheSameGuestIn()
	{
		using var h = new Harness();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => h.Texts().Contains("Guest1") && h.Texts().Contains("100K")));

		// A second Launch starts the app again against the same server. The single player left in
		// World shows the saved guest was logged back in rather than a second guest being made.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => h.Texts().Contains("Guest1")));
		Assert.Single(h.Server.World.Players);
	}

	[Fact]
	public void MaintenanceShowsItsMessageAndGoesNoFurther()
	{
		using var h = new Harness(o => o.Maintenance = "Back at ten.");
		h.Launch();
		Assert.True(h.Run(() => h.Find<NotificationPopup>() != null));
		Assert.Equal("Back at ten.", h.Find<NotificationPopup>().NotificationText.text);
		// The extra wait shows the launcher stays in place after the notice instead of moving on,
		// and no player is ever created.
		h.Wait(5);
		Assert.Equal("Launcher", Engine.SceneName);
		Assert.Empty(h.Server.World.Players);
	}

	[Fact]
	public void AnOptionalUpdateCanBeSkippedButAForcedOneCannot()
	{
		using (var h = new Harness(o => o.Version = "1.0.1"))
		{
			h.Launch();
			Assert.True(h.Run(() => h.Find<VersionIncorrectNoticePopup>() != null));
			Assert.False(h.Find<VersionIncorrectNoticePopup>().isforcedUpdate);
			h.Find<VersionIncorrectNoticePopup>().OnSkip();
			Assert.True(h.RunToScene("MainMenuScene"));
		}
		// With this version the notice comes up as forced and offers no way past it, so the app is
		// still in the launcher after the wait.
		using (var h = new Harness(o => o.Version = "1.1.0"))
		{
			h.Launch();
			Assert.True(h.Run(() => h.Find<VersionIncorrectNoticePopup>() != null));
			Assert.True(h.Find<VersionIncorrectNoticePopup>().isforcedUpdate);
			h.Wait(3);
			Assert.Equal("Launcher", Engine.SceneName);
		}
	}

	[Fact]
	public void RetryReconnectsOnceTheServerIsBack()
	{
		using var h = new Harness(startServer: false);
		h.Launch();
		// The reconnect popup shows because no server is running. Starting one before Retry_Click
		// lets the same attempt go on to the main menu.
		Assert.True(h.Run(() => h.Find<LauncherReconnectPopup>() != null));
		h.StartServer();
		h.Find<LauncherReconnectPopup>().Retry_Click();
		Assert.True(h.RunToScene("MainMenuScene"));
	}
}

/*
 * Drives the game client through a Harness to check the settings popup, language switching and a
 * few main-menu tools. Most tests reach the main menu with news turned off, change a control on a
 * live popup, then relaunch the same harness to show the value survives through PlayerPrefs.
 * Server pushes are sent under World.Lock, because the server's state is shared with its own
 * threads. Console output is captured to read which sound or URL the client played.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Harness;

public class SettingsTests
{
	/// <summary>
	/// Builds the options with news off and then applies the caller's changes, so a caller may turn
	/// it back on. It launches and asserts the main menu was reached. The caller owns the harness
	/// and disposes it with using.
	/// </summary>
	static Harness AtMainMenu(Action<GameServer.Options> configure = null)
	{
		var h = new Harness(o => { o.ShowNews = 0; configure?.Invoke(o); });
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		return h;
	}

	static SettingsPopup OpenSettings(Harness h)
	{
		h.Find<MainMenuScene>().ShowSettingsPopup();
		return h.Find<SettingsPopup>();
	}

	/// <summary>
	/// Redirects Console.Out only while play runs and restores it in finally, so a failing call
	/// cannot leave later output swallowed.
	/// </summary>
	static string Heard(Action play)
	{
		TextWriter was = Console.Out;
		var o = new StringWriter();
		Console.SetOut(o);
		try { play(); } finally { Console.SetOut(was); }
		return o.ToString();
	}

	[Fact]
	public void VolumeIsHeardInTheTestSoundAndKeptAfterARestart()
	{
		using var h = AtMainMenu();
		SettingsPopup s = OpenSettings(h);
		// The volume reaches SoundManager as soon as the slider moves, without the popup being
		// closed.
		Field<Slider>(s, "_volumeSlider").value = 0.3f;
		Assert.Equal(0.3f, SoundManager.instance.volume);
		// The channels take the volume and the clip is played at it again.
		Assert.Contains("sound Common_Menu_Button at volume 0.09", Heard(s.PlayTestSound));

		// Relaunching in the same harness keeps PlayerPrefs, so only the stored 0.3 can bring the
		// slider back.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		// Opening the popup plays the menu sound at the stored volume.
		Assert.Contains("sound Common_Menu_Button at volume 0.3", Heard(() => s = OpenSettings(h)));
		Assert.Equal(0.3f, Field<Slider>(s, "_volumeSlider").value);
	}

	[Fact]
	public void VibrationIsKeptAfterARestart()
	{
		using var h = AtMainMenu();
		Field<Slider>(OpenSettings(h), "_vibrationSlider").value = 0.8f;
		// The slider is kept as on or off: 0.8 is stored as the int 1.
		Assert.Equal(1, PlayerPrefs.GetInt("GameVibration"));

		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		// Only the stored int comes back after the restart, so the slider reads 1 and not 0.8.
		Assert.Equal(1f, Field<Slider>(OpenSettings(h), "_vibrationSlider").value);
	}

	[Fact]
	public void BlockedInvitationsAndFriendRequestsAreNotShown()
	{
		using var h = AtMainMenu();
		SettingsPopup s = OpenSettings(h);
		// A slider at 0 blocks that kind of push, and OnClose commits the change.
		Field<Slider>(s, "_blockRoomInvitationSlider").value = 0;
		Field<Slider>(s, "_blockFriendRequest").value = 0;
		s.OnClose();

		var invite = new SFSObject();
		invite.PutInt(ServerConstant.USER_ID, 7);
		invite.PutUtfString(ServerConstant.NICKNAME, "Player7");
		var request = new SFSObject();
		request.PutInt(ServerConstant.USER_ID, 7);
		// Push returns whether the client got the command; the invite is retried by Run until it
		// succeeds, while the friend request's result is ignored.
		Func<string, ISFSObject, bool> push = (cmd, p) => { lock (h.Server.World.Lock) return h.Server.Master.Push(1, cmd, p); };
		Assert.True(h.Run(() => push(ServerConstant.INVITE_TO_GAME, invite)));
		push(ServerConstant.GET_FRIEND_REQUEST, request);
		// Gives any popup a second to appear before asserting that none did.
		h.Wait(1);
		Assert.Null(h.Find<ReceiveInvitationPopup>());
		Assert.Null(h.Find<FriendRequestPopup>());

		// Only invitations are let through again; friend requests stay blocked.
		Field<Slider>(OpenSettings(h), "_blockRoomInvitationSlider").value = 1;
		push(ServerConstant.INVITE_TO_GAME, invite);
		Assert.True(h.Run(() => h.Find<ReceiveInvitationPopup>() != null));
		Assert.Contains("Player7", h.Texts());
	}

	[Fact]
	public void CancelPutsBackEveryChangeAndDropsTheLanguagePick()
	{
		using var h = AtMainMenu();
		SettingsPopup s = OpenSettings(h);
		Field<Slider>(s, "_volumeSlider").value = 0.1f;
		Field<Slider>(s, "_vibrationSlider").value = 1;
		Field<Slider>(s, "_blockRoomInvitationSlider").value = 0;
		Field<Slider>(s, "_blockFriendRequest").value = 0;
		// A language pick is made as well, so the cancel must also drop it.
		h.Find<LanguageControl>().SwitchLanguage((int)Languages.KR);
		s.CancelChange();

		// The fallback of 0 would fail the check, so the key must hold the default 0.5.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("GameVolume", 0));
		// Defaults in key order: vibration off, both blocks 1, language 0. A fallback of -1 tells
		// a missing key apart from a stored 0.
		Assert.Equal(new[] { 0, 1, 1, 0 }, new[] { "GameVibration", "BlockInvite", "BlockRequest", "GameLanguage" }.Select(k => PlayerPrefs.GetInt(k, -1)));
		// Had the language been applied, the client would have left for Splash within this second.
		h.Wait(1);
		Assert.Equal("MainMenuScene", Engine.SceneName);
		s = OpenSettings(h);
		Assert.Equal(0.5f, Field<Slider>(s, "_volumeSlider").value);
		Assert.Contains("English", h.Texts());
	}

	[Fact]
	public void EachLanguageShowsTheMainMenuInItAndEnglishComesBack()
	{
		using var h = AtMainMenu();
		foreach (var (language, playNow) in new[] { (Languages.ID, "Main Sekarang"), (Languages.TH, "เล่นเลย"), (Languages.KR, "바로 시작"), (Languages.EN, "Play Now") })
		{
			// Before English is picked, a relaunch must still show the Korean chosen in the
			// previous pass.
			if (language == Languages.EN)
			{
				// A restart keeps the language.
				h.Launch();
				Assert.True(h.Run(() => h.Texts().Contains("바로 시작")));
			}
			SettingsPopup s = OpenSettings(h);
			h.Find<LanguageControl>().OpenItemList();
			h.Find<LanguageControl>().SwitchLanguage((int)language);
			// Closing after a language change reloads through the Splash scene before the main
			// menu comes back.
			s.OnClose();
			Assert.True(h.Run(() => Engine.SceneName == "Splash"));
			// Indonesian also changes the splash background sprite.
			if (language == Languages.ID)
				Assert.Equal("LoadingScreen2", Field<Image>(h.Find<Splash>(), "_splashBG").sprite.name);
			Assert.True(h.RunToScene("MainMenuScene"));
			Assert.True(h.Run(() => h.Texts().Contains(playNow)));
		}
	}

	[Fact]
	public void EveryLanguageHasEveryEnglishKeyWithItsPlaceholders()
	{
		// Each language has a folder of JSON string files, named with a _EN, _ID, _TH or _KR
		// suffix that matches the folder.
		string dir = Path.Combine(Application.dataPath, "Resources", "JSON Data", "String");
		foreach (string en in Directory.GetFiles(Path.Combine(dir, "EN")))
			foreach (string lang in new[] { "ID", "TH", "KR" })
			{
				var english = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(en));
				var other = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(dir, lang, Path.GetFileName(en).Replace("_EN", "_" + lang))));
				// Placeholders are single-digit {n}, compared as sorted lists, so their order may
				// differ but their count may not. For example, "{1} beat {0}" matches "{0} … {1}",
				// but not "{0}" alone. The failure message names the language and key.
				foreach (var e in english)
					Assert.True(other.TryGetValue(e.Key, out string t) && Regex.Matches(t, @"\{\d\}").Select(m => m.Value).Order().SequenceEqual(Regex.Matches(e.Value, @"\{\d\}").Select(m => m.Value).Order()), lang + " " + e.Key);
			}
	}

	[Fact]
	public void TheMaintenanceTextComesInThePlayersLanguage()
	{
		// The maintenance text holds one segment per language, split by |; with Korean stored, the
		// fourth segment is shown.
		using var h = new Harness(o => o.Maintenance = "Back at ten.|Kembali jam sepuluh.|กลับมาตอนสิบโมง|10시에 돌아옵니다.");
		// Stored before Launch, so the client already has it at startup.
		PlayerPrefs.SetInt("GameLanguage", (int)Languages.KR);
		h.Launch();
		Assert.True(h.Run(() => h.Find<NotificationPopup>() != null));
		Assert.Equal("10시에 돌아옵니다.", h.Find<NotificationPopup>().NotificationText.text);
	}

	[Fact]
	public void AScreenshotIsTakenAndMovedToThePicturesFolder()
	{
		using var h = AtMainMenu();
		Screenshot shot = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Screenshot"))).GetComponent<Screenshot>();
		h.Wait(0.1f);
		shot.screenshotFolder = Directory.CreateTempSubdirectory("pictures").FullName;
		shot.TakeScreenshot();
		// screenCaptured drops back to false once the capture is written.
		Assert.True(h.Run(() => !shot.screenCaptured));
		string png = Assert.Single(Directory.GetFiles(shot.screenshotFolder));
		var image = new Texture2D(2, 2);
		Assert.True(image.LoadImage(File.ReadAllBytes(png)));
		// The captured file decodes as a 1 by 1 image.
		Assert.Equal((1, 1), (image.width, image.height));
		// The prefs file is checked before and after the move, to show the move leaves it in
		// place.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
		// Moving the screenshots to the Test folder moves the Screenshot folder's files and no other data.
		Application.CaptureScreenshot(Path.Combine(Application.persistentDataPath, "Screenshot", "shot.png"));
		shot.MoveScreenshotToDocs();
		Assert.EndsWith("shot.png", Assert.Single(Directory.GetFiles(Path.Combine(shot.screenshotFolder, "Test"))));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
	}

	[Fact]
	public void TheFileBrowserPicksAnImageForTheProfilePhoto()
	{
		using var h = AtMainMenu();
		string dir = Directory.CreateTempSubdirectory("photos").FullName;
		Directory.CreateDirectory(Path.Combine(dir, "Holiday"));
		// A real 300 by 200 PNG inside a subfolder, beside a text file that the browser must not
		// list.
		File.WriteAllBytes(Path.Combine(dir, "Holiday", "beach.png"), new Texture2D(300, 200).EncodeToPNG());
		File.WriteAllText(Path.Combine(dir, "notes.txt"), "not an image");

		var popup = (UploadPicturePopup)PopupManager.ShowPopup("UploadPicturePopup");
		popup.GetImageFromGallery();
		h.Find<FileBrowser>().path = dir;
		// Rows are matched by full path, so the lookup for the nested file has to use the same
		// Path.Combine.
		Func<string, FileItem> item = name => Engine.ActiveComponents<FileItem>().FirstOrDefault(f => f.path == Path.Combine(dir, name));
		Assert.True(h.Run(() => item("Holiday") != null));
		// Only the folder is listed, because notes.txt is not an image.
		Assert.Single(Engine.ActiveComponents<FileItem>());
		Assert.Contains(Path.GetFileName(dir), h.Texts());
		Assert.Contains("Holiday", h.Texts());
		item("Holiday").OnClick();
		Assert.True(h.Run(() => item("Holiday/beach.png") != null));
		Assert.Contains("beach.png", h.Texts());
		item("Holiday/beach.png").OnClick();

		// Picking an image closes the browser and hands the picture to the crop view at its full
		// 300 by 200.
		Assert.Null(h.Find<FileBrowser>());
		Texture source = Field<RawImage>(popup, "_cropSourceImage").texture;
		Assert.Equal((300, 200), (source.width, source.height));
		// Dragging the resize handle by (-100, 100) leaves a crop that comes out at 100 by 100.
		h.Find<UIResizeHandle>().OnDrag(new PointerEventData { delta = new Vector2(-100, 100) });
		popup.OnCrop();
		Texture photo = Field<RawImage>(popup, "_image").texture;
		Assert.Equal((100, 100), (photo.width, photo.height));
	}

	[Fact]
	public void TheNavigationBarCountsUnreadMessagesAndOpensTheSettings()
	{
		using var h = AtMainMenu();
		var bar = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("NavigationControl"))).GetComponent<NavigationControl>();
		// 150 unread messages are shown as 99 after the bar refreshes.
		ServerManager.Instance.UnreadMessage = 150;
		h.Wait(0.1f);
		Assert.Contains("99", h.Texts());
		bar.OnOpenSettings();
		Assert.NotNull(h.Find<SettingsPopup>());
	}
}

using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.UI;

/// <summary>
/// Opened by the find-room scene's create button. Sends CREATE_ROOM ("30") with the stake and options picked here; the
/// reply enters the room the same way quick play's does.
/// </summary>
public class CreateRoomPopup : Popup
{
	// The find-room bet slider's steps: index 0 is 500 and 11 is 1M.
	static readonly long[] Stakes = { 500, 1000, 3000, 5000, 8000, 10000, 20000, 50000, 100000, 250000, 500000, 1000000 };

	public Slider BetSlider;
	public Text BetText;
	public Toggle WinnerOnlyToggle;
	public Toggle MissionToggle;
	public Toggle FastToggle;
	public Toggle Player3Toggle;
	public Toggle HiddenToggle;

	public override void Show()
	{
		base.Show();
		OnBetSliderControl();
	}

	public void OnBetSliderControl()
	{
		BetText.text = CapsaUtilities.ConvertDisplayNumber(Stakes[(int)BetSlider.value]);
	}

	/// <summary>
	/// Extra rules are always on and the room is never a VIP room, as in an instant create from a normal search.
	/// </summary>
	public void Create_Click()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
		PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));

		ISFSObject data = new SFSObject();
		data.PutLong("51", Stakes[(int)BetSlider.value]);
		data.PutBool("52", MissionToggle.isOn);
		data.PutBool("53", WinnerOnlyToggle.isOn);
		data.PutBool("55", HiddenToggle.isOn);
		data.PutBool("61", true);
		data.PutInt("62", Player3Toggle.isOn ? 3 : 4);
		data.PutBool("63", false);
		data.PutBool("64", FastToggle.isOn);
		ServerManager.Instance.MServer.Send(new ExtensionRequest("30", data));
	}

	public void OnClose()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
	}
}

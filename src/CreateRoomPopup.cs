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
		data.PutLong(ServerConstant.BASE_BET, Stakes[(int)BetSlider.value]);
		data.PutBool(ServerConstant.HAS_MISSION, MissionToggle.isOn);
		data.PutBool(ServerConstant.WINNER_ONLY, WinnerOnlyToggle.isOn);
		data.PutBool(ServerConstant.IS_HIDDEN_ROOM, HiddenToggle.isOn);
		data.PutBool(ServerConstant.IS_EXTRA_RULE, true);
		data.PutInt(ServerConstant.MAXIMUM_ROOM_PLAYER, Player3Toggle.isOn ? 3 : 4);
		data.PutBool(ServerConstant.VIP_ROOM, false);
		data.PutBool(ServerConstant.FAST_ROOM, FastToggle.isOn);
		ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.CREATE_ROOM, data));
	}

	public void OnClose()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
	}
}

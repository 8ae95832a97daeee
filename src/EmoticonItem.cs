/*
 * Shows one emoticon. A click plays it on Players[0], records and saves it as recent, sends its
 * numeric ID to the last joined room, and closes ChatPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

/// <summary>
/// Represent each emoticons in EmoticonPopup.
/// </summary>
public class EmoticonItem : MonoBehaviour
{
  public Emoticon ID;
  public Image EmoticonImage;

  public void Initialize(Emoticon ID)
  {
    this.ID = ID;
    EmoticonImage.sprite = Resources.Load<Sprite>("Images/Emoticon/emo" + (int)ID);
    EmoticonImage.SetNativeSize();
  }

  public void Emoticon_Click()
  {
    GameManager.Instance.Players[0].PlayEmoticon(ID);
    TemporaryDataManager.UpdateRecentEmoticonItem(ID);

    TemporaryDataManager.SaveToPlayerPref();
    SFSObject obj = new SFSObject();
    // The ID is sent as its int value, the same number used in the sprite path.
    obj.PutInt(ServerConstant.EXPRESION_ID, (int)ID);
    ServerManager.Instance.SendGameRequest(new ExtensionRequest(ServerConstant.SEND_ROOM_EXPRESION, obj, ServerManager.Instance.GameSmartFox.LastJoinedRoom));
    PopupManager.HidePopups("ChatPopup");
  }
}

using UnityEngine;

/// <summary>
/// Represent resultPopup(Win/lose/draw) and necessary values
/// </summary>
public class GameResultPopupData
{
  /// <summary>
  /// This pairs a result code with the popup shown for it.
  /// </summary>
  public byte resultType;
  public GameObject resultPopup;
}

/*
 * Drives one category button in the decoration popup. A click plays the button sound, tells Parent
 * to switch to this category, and highlights this button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represent each decoration category in decoration popup.
/// </summary>
public class DecorationCategoryItem : MonoBehaviour
{
  public DecorationCategory Category;
  public CanvasGroup Group;
  public GameObject Glow;
  public DecorationPopup Parent;

  public void Category_Click()
  {
    SoundManager.instance.PlayButtonSound();
    Parent.SetCategory(Category);
    Activate();
  }

  public void Activate()
  {
    Glow.SetActive(true);
    Group.alpha = 1f;
  }

  public void Deactivate()
  {
    Glow.SetActive(false);
    // Inactive categories are dimmed to 40% opacity.
    Group.alpha = 0.4f;
  }
}

/*
 * Handles clicks on a card in the hand and tracks whether it is picked. A click is ignored unless
 * the game is playing, auto mode is off and GroupIndex is not -1. It then either leaves regroup
 * mode by clearing picks, picks a whole group through GameManager, or toggles this card alone.
 * Toggling moves the card and updates the shared GameManager.PickedCards list, so the picked flag
 * and that list change together.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardObject : MonoBehaviour
{
  public UnityEngine.UI.Image CardFront;
  public Image CardMiddle;
  public GameObject CardBack, Glow;
  public string CardCode;
  public int GroupIndex;
  public bool IsPicked;
  public RectTransform CachedRectTransform;
  public bool isClick;
  public DragMe Drag;

  void Awake()
  {
    CachedRectTransform = GetComponent<RectTransform>();
    Drag = GetComponent<DragMe>();
  }

  public void Card_Click()
  {
    if (GameManager.Instance.IsPlaying == false) return;
    if (GameManager.Instance.IsAutoMode) return;
    // A positive GroupIndex means the card belongs to a group. Any other value except -1 toggles
    // the card on its own.
    if (GroupIndex == -1) return;

    SoundManager.instance.Play(SoundManager.Channel.SFX, IsPicked ? "UnPick Card" : "Pick Card");
    isClick = true;

    if (GameManager.Instance.RegroupMode)
    {
      GameManager.Instance.ClearPick_Click(false);
      GameManager.Instance.RegroupMode = false;
    }
    else
    {
      if (GroupIndex > 0)
      {
        GameManager.Instance.PickGroupedCards(GroupIndex);
      }
      else
      {
        for (int i = 0; i < GameManager.Instance.PickedCards.Count; i++)
        {
          if (GameManager.Instance.PickedCards[i].GroupIndex > 0)
          {
            GameManager.Instance.PickGroupedCards(GameManager.Instance.PickedCards[i].GroupIndex);
          }
        }

        PickCard();
      }
    }
  }

  public void PickCard(bool checkGroup = true)
  {
    if (IsPicked)
    {
      IsPicked = false;
      // Unpicked cards rest at local y 50 and picked ones at y 100. Their x position is kept.
      CachedRectTransform.localPosition = new Vector3(CachedRectTransform.localPosition.x, 50f, 0);
      GameManager.Instance.PickedCards.Remove(this);
      CardMiddle.color = new Color32(255, 255, 255, 255);
    }
    else
    {
      IsPicked = true;
      CachedRectTransform.localPosition = new Vector3(CachedRectTransform.localPosition.x, 100f, 0);
      GameManager.Instance.PickedCards.Add(this);
      CardMiddle.color = new Color32(255, 238, 144, 255);
    }

    if (checkGroup)
    {
      GameManager.Instance.CheckGroupAction();
    }
  }
}

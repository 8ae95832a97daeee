/*
 * Groups or ungroups the cards in GameManager.PickedCards when its button is clicked, using its
 * own GroupIndex as the group id. Group_Click groups when the first picked card is ungrouped
 * (GroupIndex 0) or the cards come from different groups. It ungroups when they all share one
 * nonzero group. Both paths hide the button and ask GameManager to re-sort the cards. IsAvailable
 * records whether this group slot is free.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupButtonObject : MonoBehaviour
{
    public GameObject GroupImage;
    public GameObject UngroupImage;

    public int GroupIndex;
    public bool IsAvailable;

    public int NumberOfCards;
    public List<string> CardCode;

    public void Group_Click()
    {
        List<CardObject> pickedCards = GameManager.Instance.PickedCards;

        // Reads the first card, so PickedCards must hold at least one card when this is clicked.
        int index = pickedCards[0].GroupIndex;
        bool diff = false;

        for (int i = 1; i < pickedCards.Count; i++)
        {
            if (pickedCards[i].GroupIndex != index)
            {
                diff = true;
                break;
            }
        }

        if (pickedCards[0].GroupIndex == 0 || diff)
        {
            if (diff)
            {
                // Before a mixed selection is regrouped, the old group of every picked card that
                // has one is broken up through GameManager.
                for (int i = 0; i < pickedCards.Count; i++)
                {
                    if (pickedCards[i].GroupIndex > 0)
                    {
                        GameManager.Instance.Ungroup(pickedCards[i].GroupIndex);
                    }
                }
            }

            NumberOfCards = pickedCards.Count;

            Group(pickedCards);
        }
        else
        {
            Ungroup(pickedCards);
        }
    }

    public void Group(List<CardObject> pickedCards)
    {
        SoundManager.instance.Play(SoundManager.Channel.SFX, "Group Card");

        IsAvailable = false;
        for (int i = 0; i < pickedCards.Count; i++)
        {
            pickedCards[i].GroupIndex = GroupIndex;
            pickedCards[i].CachedRectTransform.localScale = new Vector3(0.8f, 0.8f, 1);
        }

        GameManager.Instance.PickGroupedCards(GroupIndex);

        gameObject.SetActive(false);

        GameManager.Instance.SortCardObject(0, true);
    }

    private void Ungroup(List<CardObject> pickedCards)
    {
        SoundManager.instance.Play(SoundManager.Channel.SFX, "UnGroup Card");

        IsAvailable = true;
        // On this path every picked card shares pickedCards[0]'s group, so one Ungroup call covers
        // them all.
        GameManager.Instance.Ungroup(pickedCards[0].GroupIndex);

        for (int i = pickedCards.Count - 1; i >= 0; i--)
        {
            pickedCards[i].PickCard(false);
        }

        GameManager.Instance.CheckGroupAction();

        gameObject.SetActive(false);

        GameManager.Instance.SortCardObject(0, true);
    }

    public void ResetState()
    {
        // Puts the slot back into its free state: empty card list, group icon shown, zero cards,
        // button hidden.
        CardCode = new List<string>();
        GroupImage.SetActive(true);
        UngroupImage.SetActive(false);

        IsAvailable = true;
        NumberOfCards = 0;

        gameObject.SetActive(false);
    }
}

/*
 * Drives a language picker: Setup shows the display name of a language, closes the item list and
 * lights only the pointer image at that language's enum index, and SwitchLanguage turns a list
 * button's index into a language and runs that same Setup. It updates only this control; nothing
 * here writes back to StringDataManager.ActiveLanguages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageControl : MonoBehaviour
{
	public GameObject ItemListObject;
	public Text CurrentSelection;
	public List<Image> Pointers;
	/// <summary>
	/// Language last shown by either Setup overload; SwitchLanguage updates it, not
	/// StringDataManager.
	/// </summary>
	public Languages cachedOption;

	public void Setup()
	{
		cachedOption = StringDataManager.ActiveLanguages;
		if (StringDataManager.ActiveLanguages == Languages.EN)
			CurrentSelection.text = "English";

		else if (StringDataManager.ActiveLanguages == Languages.ID)
			CurrentSelection.text = "Bahasa";

		else if (StringDataManager.ActiveLanguages == Languages.TH)
			CurrentSelection.text = "ไทย";

		else if (StringDataManager.ActiveLanguages == Languages.KR)
			CurrentSelection.text = "한국어";
		else
			CurrentSelection.text = string.Empty;

		foreach (var icon in Pointers) {
			icon.gameObject.SetActive(false);
		}

		ItemListObject.SetActive(false);
		// Pointers is indexed by the enum's integer value, so its order must follow Languages and
		// hold an entry for each value shown, or this throws.
		Pointers [(int)StringDataManager.ActiveLanguages].gameObject.SetActive(true);
	}

	public void Setup(Languages custom)
	{
		cachedOption = custom;
		if (custom == Languages.EN)
			CurrentSelection.text = "English";

		else if (custom == Languages.ID)
			CurrentSelection.text = "Bahasa";

		else if (custom == Languages.TH)
			CurrentSelection.text = "ไทย";

		else if (custom == Languages.KR)
			CurrentSelection.text = "한국어";
		else
			CurrentSelection.text = string.Empty;
		
		foreach (var icon in Pointers) {
			icon.gameObject.SetActive(false);
		}

		ItemListObject.SetActive(false);
		Pointers [(int)custom].gameObject.SetActive(true);
	}

	public void OpenItemList()
	{
		SoundManager.instance.PlayButtonSound();
		ItemListObject.SetActive(true);
	}

	public void CloseItemList()
	{
		ItemListObject.SetActive(false);
	}

	/// <summary>
	/// languageIndex is cast to Languages unchecked; an index with no matching name shows empty
	/// text but still indexes Pointers.
	/// </summary>
	public void SwitchLanguage(int languageIndex)
	{
		var selectedLanguage = (Languages)languageIndex;
		SoundManager.instance.PlayButtonSound();
		CloseItemList();
		Debug.Log("Switching to " + selectedLanguage.ToString());
		Setup(selectedLanguage);
	}
}

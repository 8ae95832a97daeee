/*
 * Holds a language label; its toggle handler has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleLanguage : MonoBehaviour 
{
	public Text languageTxt;

	public void ToggleLanguages()
	{
	}
}

/*
 * Recolours the on and off labels from the slider's colours: a value above zero dims the on label,
 * otherwise the off label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSlider : MonoBehaviour
{
	public Text on;
	public Text off;
	public Slider toggler;

	public void ToggleOnOff()
	{
		if (toggler.value > 0f)
		{
			off.color = toggler.colors.normalColor;
			on.color = toggler.colors.disabledColor;
		}
		else
		{
			on.color = toggler.colors.normalColor;
			off.color = toggler.colors.disabledColor;
		}
	}
}

/*
 * When dim is true, the popup shows a black background at alpha 200; otherwise the background is
 * transparent. Clicking hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingTransactionPopup : Popup 
{
	public Image DimBG;

    public void Show(bool dim)
    {
        base.Show();
        if (dim)
            DimBG.color = new Color32(0, 0, 0, 200);
        else
            DimBG.color = new Color32(0, 0, 0, 0);
    }

	public void RequestTransaction()
	{
	}
	
	public void OnClick()
	{
		Hide();
	}
}

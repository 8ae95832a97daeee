/*
 * A tutorial popup made of swipeable pages. Each TutorialPage sets its label from the key
 * "TUTORIAL_" plus its PageNumber and keeps a reference to the popup. A drag or an arrow click
 * moves TutorialPanel 1000 units per page. ResetPageIndicator then updates the dots, the arrows,
 * the title and CurrentPage. Show must call SetUp on every page before any drag, because the page
 * methods use that popup reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;


public class TutorialPage : MonoBehaviour
{
	public int PageNumber;
	public Text TutorialLabel;
	
	public float x;
	private TutorialPopup p;
	
	public void SetUp()
	{
		p = PopupManager.GetPopup("TutorialPopup",false) as TutorialPopup;
		TutorialLabel.text=StringDataManager.GetString("TUTORIAL","TUTORIAL_"+PageNumber);
	}
	
	
	public void OnBeginDrag()
	{
		x = Input.mousePosition.x;
	}
	
	public void OnEndDrag()
	{
		if(Input.mousePosition.x > x)
		{
			// PageNumber must equal the page's index in Pages, since ResetPageIndicator indexes
			// Pages with PageNumber plus or minus 1.
			if(PageNumber != 0)
			{
				PrevPage();
			}
		}
		else
		{
			if(PageNumber != p.Pages.Count-1)
			{
				NextPage();
			}
		}
	}
	
	
	public void PrevPage()
	{
		// A move is ignored while the panel is still tweening, so a quick repeat cannot stack
		// offsets and land between pages.
		if(DOTween.IsTweening(p.TutorialPanel))return;
		p.TutorialPanel.DOAnchorPos(p.TutorialPanel.anchoredPosition + new Vector2(1000f, 0),0.5f);
		p.ResetPageIndicator(PageNumber-1);
	}
	public void NextPage()
	{
		if(DOTween.IsTweening(p.TutorialPanel))return;
		p.TutorialPanel.DOAnchorPos(p.TutorialPanel.anchoredPosition + new Vector2(-1000f, 0),0.5f);
		p.ResetPageIndicator(PageNumber+1);
	}
}



public class TutorialPopup : Popup
{
    public Text Title;
    public RectTransform TutorialPanel;
	public List<TutorialPage> Pages;
	public TutorialPage CurrentPage;
	public Image[] PageIndicator;
	
	public Image LeftArrow;
	public Image RightArrow;
	
	public override void Show ()
	{
		base.Show ();
		
		ResetPageIndicator(0);
		
		// The panel starts at x -399.5, and each page step shifts it by 1000 from there.
		TutorialPanel.anchoredPosition = new Vector2(-399.5f, 0f);
		
		for(int i =0;i<Pages.Count;i++)
		{
			Pages[i].SetUp();
		}
		
		
		
	}
	
	public void ResetPageIndicator(int index)
	{
		for(int i=0; i<PageIndicator.Length; i++)
		{
			PageIndicator[i].color = new Color32(255,255,255,100);
		}
		// Every dot is dimmed to alpha 100 and the current one is set to full. PageIndicator needs
		// an entry at every page index.
		PageIndicator[index].color = new Color32(255,255,255,255);
		
		CurrentPage = Pages[index];
		
		// The last-page check comes first, so a single-page tutorial gets the hand rankings title.
		if(index == Pages.Count-1)
		{
			Title.text = StringDataManager.GetString("TUTORIAL", "HAND_RANKINGS");
			LeftArrow.color = new Color32(255,255,255,255);
			RightArrow.color = new Color32(255,255,255,100);
		}
		else if(index == 0)
		{
			LeftArrow.color = new Color32(255,255,255,100);
			RightArrow.color = new Color32(255,255,255,255);
			Title.text = StringDataManager.GetString("TUTORIAL", "HOW_TO_PLAY");
		}
		else
		{
			LeftArrow.color = new Color32(255,255,255,255);
			RightArrow.color = new Color32(255,255,255,255);
			Title.text = StringDataManager.GetString("TUTORIAL", "HOW_TO_PLAY");
		}
	}
	
	public void LeftButton_Click()
	{
		SoundManager.instance.PlayButtonSound();
		
		if(CurrentPage.PageNumber != 0)
		{
			CurrentPage.PrevPage();
		}
	}
	
	public void RightButton_Click()
	{
		SoundManager.instance.PlayButtonSound();
		
		if(CurrentPage.PageNumber != Pages.Count-1)
		{
			CurrentPage.NextPage();
		}
	}
	
}

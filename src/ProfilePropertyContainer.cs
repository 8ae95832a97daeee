/*
 * Adds property item children to this object from a prefab, and turns a horizontal drag across it
 * into a page flip of a property panel. When a drag ends, it finds its own index in the grid list
 * of the current ProfileScene, or else of the PlayerProfilePopup. It then compares the pointer x
 * with the one saved when the drag began, slides that owner's panel 500 units and updates its page
 * indicator. OnBeginDrag must run before OnEndDrag so that x holds the start position.
 */
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class ProfilePropertyContainer : MonoBehaviour 
{

	public float x;
	
	
	public void AddNewProperty(int id,int propertyNumber)
	{
		GameObject go= Instantiate(Resources.Load("Prefabs/ProfilePropertyItem")) as GameObject;
		go.transform.SetParent(transform);
		// SetParent keeps the world transform by default, which can change the local scale, so the
		// scale is reset to 1 after parenting.
		go.transform.localScale=new Vector3(1.0f, 1.0f, 1.0f);
		
		ProfilePropertyItem prop = go.GetComponent<ProfilePropertyItem>();
		prop.Initialize(id, propertyNumber);
	}
	
	
	
	
	
	
	public void OnBeginDrag()
	{
		x = Input.mousePosition.x;
	}
	
	public void OnEndDrag()
	{
		if(SceneManager.CurrentScene.GetType() == typeof(ProfileScene))
		{
			ProfileScene scene = SceneManager.CurrentScene as ProfileScene;
			
			// If this container is not in the list, index stays 0 and the drag is treated as if it
			// were on the first page.
			int index = 0;
			
			for(int i=0;i<scene.PropertyGrid.Count;i++)
			{
				if(scene.PropertyGrid[i]==this)
				{
					index = i;
					break;
				}
			}
			
			// A drag to the right (end x greater than start x) goes to the previous page. For
			// example, start 300 and end 420 moves the panel +500 and lights indicator index-1.
			// Nothing happens on the first page.
			if(Input.mousePosition.x > x)
			{
				if(index != 0)
				{
					scene.PropertyPanel.DOAnchorPos(scene.PropertyPanel.anchoredPosition + new Vector2(500f, 0),0.5f);
					scene.ResetPageIndicator(index-1);
				}
			}
			else
			{
				// Equal start and end positions also fall into this branch and count as a move to
				// the next page.
				if(index != scene.PropertyGridCount-1)
				{
					scene.PropertyPanel.DOAnchorPos(scene.PropertyPanel.anchoredPosition + new Vector2(-500f, 0),0.5f);
					scene.ResetPageIndicator(index+1);
				}
			}
		}
		else
		{
			PlayerProfilePopup popup = PopupManager.GetPopup("PlayerProfilePopup",false) as PlayerProfilePopup;
			
			int index = 0;
			
			for(int i=0;i<popup.PropertyGrid.Count;i++)
			{
				if(popup.PropertyGrid[i]==this)
				{
					index = i;
					break;
				}
			}

			if(Input.mousePosition.x > x)
			{
				if(index != 0)
				{
					popup.PropertyPanel.DOAnchorPos(popup.PropertyPanel.anchoredPosition + new Vector2(500f, 0),0.5f);
					popup.ResetPageIndicator(index-1);
				}
			}
			else
			{
				if(index != popup.PropertyGridCount-1)
				{
					popup.PropertyPanel.DOAnchorPos(popup.PropertyPanel.anchoredPosition + new Vector2(-500f, 0),0.5f);
					popup.ResetPageIndicator(index+1);
				}
			}
		}
	}
	
	
	public void Clear()
	{
		// Children are destroyed from the last down to index 1, so the child at index 0 is kept.
		for(int i=transform.childCount-1; i>0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}
}

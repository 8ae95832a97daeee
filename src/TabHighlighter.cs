/*
 * Moves a highlighter object onto this tab's screen position.
 */
using UnityEngine;

public class TabHighlighter : MonoBehaviour
{
    public GameObject highlighter;

    private RectTransform thisTransform, highlighterTransform;
    // Use this for initialization
    void Start ()
    {
        thisTransform = GetComponent<RectTransform>();
        // Start caches both RectTransforms, so SetHighlighter must not run before Start.
        highlighterTransform = highlighter.GetComponent<RectTransform>();
    }
	
	public void SetHighlighter()
    {
        highlighterTransform.position = thisTransform.position;
    }

    public void SetUnlight()
    {

    }
}

/*
 * Holds one wheel segment's label and image, which SpinPopup fills from prize data; index exposes
 * the position set in the inspector, read-only.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinPrizeObject : MonoBehaviour {

    [SerializeField]
    private int _index;

    [SerializeField]
    private Text uiText;

    [SerializeField]
    private Image uiImage;

    void Start () {
		
	}
	
	void Update () {
		
	}

    public int index
    {
        get { return _index; }
    }

    public string text
    {
        get { return uiText.text; }
        set { uiText.text = value; }
    }

    public Image image
    {
        get { return uiImage; }
        set { uiImage = value; }
    }
}

/*
 * Base class the popups derive from: Show and Hide only toggle the GameObject, and the gameObject,
 * transform and Image are cached behind properties.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    GameObject _cachedGameobject;
    Transform _cachedTransform;

    Image _panel;

    protected virtual void Awake()
    {
        // The Image on the same object is looked up once; Panel stays null if none is attached.
        _panel = GetComponent<Image>();
    }

    public virtual void Show()
    {
        CachedGameobject.SetActive(true);
    }

    public virtual void Hide()
    {
        CachedGameobject.SetActive(false);
    }

    public bool isShow
    {
        // Uses activeInHierarchy, so a popup does not count as shown while a parent is inactive,
        // even if its own object is active.
        get { return CachedGameobject.activeInHierarchy; }
    }

    public GameObject CachedGameobject
    {
        get
        {
            if (_cachedGameobject == null)
            {
                _cachedGameobject = gameObject;
            }
            return _cachedGameobject;
        }
    }

    public Transform CachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }
            return _cachedTransform;
        }
    }

    public Image Panel
    {
        get { return _panel; }
    }
}

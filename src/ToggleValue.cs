using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Pairs a toggle with a label; _value stays -1 until it is set from code.
/// </summary>
public class ToggleValue : MonoBehaviour {

    [SerializeField]
    Toggle toggle;
    [SerializeField]
    Text uiText;
    [HideInInspector]
    public int _value = -1;

    // Use this for initialization
    void Start()
    {
    }
  

    // Update is called once per frame
    void Update()
    {
    }
}

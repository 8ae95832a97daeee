/*
 * When both a category and a key are set, fills a sibling InputField with the matching localized
 * string at start. Without an InputField, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localize : MonoBehaviour 
{
    [SerializeField]
    private string _category = null;
    [SerializeField]
    private string _key = null;

    private void Start ()
    {
		if(string.IsNullOrEmpty(_category) || string.IsNullOrEmpty(_key))
			return;

		InputField field = GetComponent<InputField>();

		if(field != null)
		{
			field.text = StringDataManager.GetString(_category, _key);
		}
		
    }
}

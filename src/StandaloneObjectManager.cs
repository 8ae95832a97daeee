/*
 * On each enable, deactivates every object in the show list and activates every object in the hide
 * list; a null array is skipped.
 */
using UnityEngine;

public class StandaloneObjectManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _showObjects;
    [SerializeField]
    private GameObject[] _hideObjects;
	
    void OnEnable()
    {
        if (_showObjects != null)
        {
            for (int i = 0, count = _showObjects.Length; i < count; i++)
            {
                _showObjects[i].SetActive(false);
            }
        }

        if (_hideObjects != null)
        {
            for (int i = 0, count = _hideObjects.Length; i < count; i++)
            {
                _hideObjects[i].SetActive(true);
            }
        }
    }
}

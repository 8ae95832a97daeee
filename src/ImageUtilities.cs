using UnityEngine;

/// <summary>
/// This component has no behaviour because both Start and Update are empty.
/// </summary>
public class ImageUtilities : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
  }
}

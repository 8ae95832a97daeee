using UnityEngine;

/// <summary>
/// A message sent to target with SendMessage.
/// </summary>
[System.Serializable]
public class UIEventCallback
{
	public GameObject target;
	public string message;
}

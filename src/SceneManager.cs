using UnityEngine;

/// <summary>
/// The project's scene switcher: remembers the current and previous scene names, and closes the
/// open popups, which live under PopupManager's root and so outlast the scene.
/// </summary>
public static class SceneManager
{
	public static Scene CurrentScene;
	public static string CurrentSceneName = string.Empty;
	public static string LastSceneName = string.Empty;

	public static void LoadScene(string sceneName)
	{
		LastSceneName = CurrentSceneName;
		CurrentSceneName = sceneName;
		PopupManager.HideAllPopups();
		Application.LoadLevel(sceneName);
	}
}

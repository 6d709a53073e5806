using UnityEngine;

/// <summary>
/// Handed from the scene that scrolls away to the scene that loads: the new scene sets loadedScene
/// and its cameras, which the scrolling SceneScrollObj waits for.
/// </summary>
public static class SceneChangeInfo
{
	public static bool loadedScene;
	public static Camera gameCamera;
	public static Camera gameCamera2;
	public static SceneScrollObj curSceneScrollObj;
}

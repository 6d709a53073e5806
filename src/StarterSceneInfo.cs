using UnityEngine;

/// <summary>
/// The lobby's counterpart of BallMng_valdero.Initiate: tells a SceneScrollObj scrolling back from a
/// game that the lobby has loaded, and which camera to turn on.
/// </summary>
public class StarterSceneInfo : MonoBehaviour
{
	public Camera lobbyCamera;

	void Start()
	{
		SceneChangeInfo.loadedScene = true;
		SceneChangeInfo.gameCamera = lobbyCamera;
		SceneChangeInfo.gameCamera2 = null;
	}
}

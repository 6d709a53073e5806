/*
 * Moves to another scene with a sideways scroll. It offsets the cameras and root by one screen
 * width and keeps the current UI alive through the load. When the next scene reports it has
 * loaded, it fires the FSM's Scroll event. OnEndScroll then enables the game cameras, unlocks
 * input and destroys the carried UI.
 */
using UnityEngine;
using System.Collections;

public class SceneScrollObj : MonoBehaviour
{
	public bool leftScroll;
	public string nextSceneName = "Main_valdero";
	public GameObject destroyUIRoot;
	public Camera[] targetCamera;
	public Transform targetRoot;
	public UIWidget refHeightWidget;
	public PlayMakerFSM fsm;
	public BoxCollider lockScreenCollider;

	private bool scroll;

	public void StartScrollScene()
	{
		// The flag is never cleared, so each object starts at most one scroll.
		if (scroll)
		{
			Debug.Log("Already scroll scene");
			return;
		}

		scroll = true;

		SceneChangeInfo.curSceneScrollObj = this;
		DontDestroyOnLoad (destroyUIRoot);
		lockScreenCollider.enabled = true;
		SceneChangeInfo.loadedScene = false;

		// One screen width in widget units, e.g. aspect 1.5 and height 720 give 1080, or -1080 for
		// a left scroll.
		float refPos = Camera.main.aspect * refHeightWidget.height;
		if (leftScroll)
			refPos *= -1;

		for (int i = 0; i < targetCamera.Length; i++) 
		{
			targetCamera [i].transform.localPosition = new Vector3 (refPos, 0, 0);
		}
		
		targetRoot.localPosition = new Vector3(refPos, 0, 0);

		StartCoroutine (WaitLoadScene ());
		Application.LoadLevel(nextSceneName);
	}

	IEnumerator WaitLoadScene ()
	{
		// Checked every 0.1 seconds until SceneChangeInfo.loadedScene becomes true.
		while (!SceneChangeInfo.loadedScene) 
		{
			yield return new WaitForSeconds (0.1f);
		}

		fsm.SendEvent ("Scroll");
	}

	public void OnEndScroll()
	{
		SceneChangeInfo.gameCamera.enabled = true;

		if (SceneChangeInfo.gameCamera2 != null)
			SceneChangeInfo.gameCamera2.enabled = true;

		lockScreenCollider.enabled = false;

		GameObject.DestroyImmediate (destroyUIRoot);
		
		// Only these two scene names change the scene state.
		if (nextSceneName == "Starter_valdero") {
			DefineCurlliard.Define.m_stateScene = DefineCurlliard.SceneState.Starter;
		} else if (nextSceneName == "Main_valdero") {
			DefineCurlliard.Define.m_stateScene = DefineCurlliard.SceneState.Main;
		}
		
		// 메모리 많이 잡아 먹는 이슈 때문에 필요
		Resources.UnloadUnusedAssets ();		
	}
}

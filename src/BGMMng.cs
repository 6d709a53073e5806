using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the background music; kept across scene loads.
/// </summary>
public class BGMMng : SingletonMonoBehaviour<BGMMng>
{
	public AudioSource bgm;

	protected override IEnumerator Start()
	{
		DontDestroyOnLoad(gameObject);
		return base.Start();
	}

	public void PlayBGM(bool on)
	{
		if (on)
		{
			bgm.Play();
		}
		else
		{
			bgm.Stop();
		}
	}
}

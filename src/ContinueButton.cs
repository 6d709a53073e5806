/*
 * Offers a timed continue after a loss. Show opens the button panel if retries remain, and Update
 * then counts down buttonTime seconds while shrinking the sprite fill. When time runs out, Update
 * hides the panel and calls BallMng_valdero.GameOver unless an ad is playing. WatchAds plays a
 * Unity rewarded video. A finished view calls BallMng_valdero.Reset(true) and uses up one retry,
 * while a failed or unready ad shows cantAdLabel.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ContinueButton : MonoBehaviour 
{
	public GameObject root;

	public UISprite[] sprites;

	public GameObject cantAdLabel;

	/// <summary>
	/// Finished ads allowed before Show stops opening the panel; ResetCount starts the count again.
	/// </summary>
	public int ableRetryNum = 1;

	public float buttonTime = 3;
	private float timeWaitRetry;
	private bool bWaitRetry;

	private int countRetry = 0;

	/// <summary>
	/// Blocks a second WatchAds call while a video runs and holds back GameOver in Update;
	/// ResultWatch clears it.
	/// </summary>
	private bool showingAds;

	public void Reset()
	{
		SetSpriteAmound(1);

		if (sprites != null)
		{
			for (int i = 0; i < sprites.Length; ++i)
			{
				if (sprites[i] != null)
					sprites[i].gameObject.SetActive(true);
			}
		}

		root.SetActive(false);

		timeWaitRetry = 0;
		bWaitRetry = false;
	}

	public void ResetCount()
	{
		countRetry = 0;
	}

	public void SetSpriteAmound(float amount)
	{
		if (sprites != null)
		{
			for (int i = 0; i < sprites.Length; ++i)
			{
				if (sprites[i] != null)
					sprites[i].fillAmount = amount;
			}
		}
	}

	public void Show()
	{
		bWaitRetry = true;

		if (countRetry < ableRetryNum)
		{
			root.SetActive(true);
		}

		// The banner is asked to show even when no retries remain and the panel stays closed.
		GoogleAdsMng.Instance.SendMessage ("AdShow");
	}

	void OnCompleteAd()
	{
		countRetry++;
	}

	void OnFailedAd()
	{
		cantAdLabel.SetActive (true);
	}

	void OnDisabledAd()
	{
		cantAdLabel.SetActive (true);
	}

	public void WatchAds()
	{
		if (showingAds) 
		{
			return;
		}

		if (Advertisement.IsReady())
		{
			showingAds = true;

			ShowOptions options = new ShowOptions();
			options.resultCallback = ResultWatch;
			
			// The banner is hidden before the full-screen video starts.
			GoogleAdsMng.Instance.SendMessage("AdHide");
			Advertisement.Show("rewardedVideoZone", options);
		} else {
			OnDisabledAd ();
		}
	}

	void ResultWatch(ShowResult result)
	{
		showingAds = false;

		switch(result)
		{
		case ShowResult.Failed:
			OnFailedAd();
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Finished:
			BallMng_valdero.Instance.Reset(true);
			OnCompleteAd();
			break;
		}
	}
	
	void Update () 
	{
		if (bWaitRetry)
		{
			if (countRetry < ableRetryNum)
			{
				timeWaitRetry += Time.deltaTime;
				if (timeWaitRetry >= buttonTime)
				{
					// Clamping keeps the fill at 0. While an ad runs, bWaitRetry stays true, so
					// this branch repeats each frame until showingAds clears.
					timeWaitRetry = buttonTime;
					root.SetActive(false);

					if (!showingAds)
					{
						bWaitRetry = false;
						BallMng_valdero.Instance.GameOver();
					}
				}
				
				if (timeWaitRetry >= 1)
				{
					// The fill stays at 1 for the first second, then falls linearly to 0. With
					// buttonTime 3, at 2 seconds it is (3-2)/(3-1) = 0.5.
					SetSpriteAmound( (buttonTime - timeWaitRetry) / (buttonTime-1) );
				}
			}
			else
			{
				// With no retries left, the game ends on the next frame without opening the panel.
				bWaitRetry = false;
				BallMng_valdero.Instance.GameOver();
			}
		}
	}
}

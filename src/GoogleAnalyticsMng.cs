/*
 * Sends screen views, events, the user ID and crash reports to GoogleAnalyticsV4, calling
 * DispatchHits right after each so hits go out at once, and mirrors events and screen views to
 * Facebook through facebookMng. Start waits for the base Start, keeps the object across scene
 * loads, opens the session and then initiates Facebook with no callback.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// GoogleAnalyticsとFacebookにシーン表示とイベントのログを送るマネージャー.
/// シーンがロードされるとsceneNamesに設定した名前でシーンのログを記録する.
/// </summary>
public class GoogleAnalyticsMng : SingletonMonoBehaviour<GoogleAnalyticsMng>
{
    public GoogleAnalyticsV4 googleAnalytics;
    public string[] sceneNames;

	public FacebookMng facebookMng;

    public string currentSceneName
    {
        get;
        protected set;
    }

    protected override IEnumerator Start()
    {
        yield return base.Start();

        DontDestroyOnLoad(gameObject);

        StartSession();

		facebookMng.Initiate(null);
    }

	#region SESSION
    public void StartSession()
    {
        googleAnalytics.StartSession();
        Dispatching();
    }

	private void OnApplicationPause(bool pause)
    {

        return;
    }
	#endregion
	

    /// <summary>
    /// ロードされた後に呼ばれる
    /// ロードされたシーンの名前をログに記録する
    /// </summary>
    /// <param name="scene">Scene.</param>
    private void OnLevelWasLoaded(int scene)
    {
        // A null sceneNames or an index outside it logs as "Invalid Scene": with three names,
        // index 3 gives that text.
        string sceneName = (sceneNames != null && scene <= sceneNames.Length - 1 && scene >= 0) ? sceneNames[scene] : "Invalid Scene";
        LogScene(sceneName);
    }

    private void Dispatching()
    {
        googleAnalytics.DispatchHits();
    }
    //ユーザーID設定用
    public void SetID(string id)
    {
        googleAnalytics.SetUserIDOverride(id);
        Dispatching();
    }
    //イベントログ
    public void LogEvent(string category, string action, string label, int value)
    {
        googleAnalytics.LogEvent(category, action, label, value);
        Dispatching();

		facebookMng.LogEvent(category, action, label);
    }

    public void LogScene(string sceneName)
    {
        if (!string.IsNullOrEmpty(sceneName)) {
            googleAnalytics.LogScreen(sceneName);
            Dispatching();
			facebookMng.LogEvent(sceneName, "Open scene", "Open scene");
		}

        // A null or empty name sends nothing but is still stored here.
        currentSceneName = sceneName;
    }

    void OnGUI()
    {
        if (CrashReport.reports != null)
        {
            if (CrashReport.reports.Length > 0)
            {
                // Each pending crash report is logged as an exception with its time, and RemoveAll
                // then clears the list so the next OnGUI pass does not send it again.
                for (int i = 0; i < CrashReport.reports.Length; ++i)
                {
                    CrashReport rep = CrashReport.reports[i];
                    googleAnalytics.LogException(rep.text + ".. time: " + rep.time, false);
                }
                CrashReport.RemoveAll();
            }
        }
    }
}

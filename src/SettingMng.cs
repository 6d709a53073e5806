using UnityEngine;

public class SettingMng : MonoBehaviour
{
	public DefineCurlliard.Langauge language = DefineCurlliard.Langauge.ENGLISH;

	void Awake ()
	{
		Application.targetFrameRate = 60;

		#if UNITY_EDITOR
		#else
		#if UNITY_ANDROID
		if(!PlayerPrefs.HasKey("CurlliardLanguage"))
		{
			if(Application.systemLanguage == SystemLanguage.Korean)
			{
				DefineCurlliard.Define.m_language = DefineCurlliard.Langauge.KOREA;
			}
			else
			{
				DefineCurlliard.Define.m_language = DefineCurlliard.Langauge.ENGLISH;
			}
		}
		else
		{
			DefineCurlliard.Define.m_language = (DefineCurlliard.Langauge)PlayerPrefs.GetInt("CurlliardLanguage", 0);
		}
		#elif UNITY_IOS
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			DefineCurlliard.Define.m_language = DefineCurlliard.Langauge.KOREA;
		}
		else
		{
			DefineCurlliard.Define.m_language = DefineCurlliard.Langauge.ENGLISH;
		}
		#endif
		#endif

		PlayerPrefs.SetInt("CurlliardLanguage", (int)DefineCurlliard.Define.m_language);

		string id = "UNITY_ADS_GAME_ID";

		UnityEngine.Advertisements.Advertisement.Initialize (id);
	}
}

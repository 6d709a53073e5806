/*
 * Applies a chosen language. SetChangingLangauge stores it, and ChangeLangauge writes it to
 * Define.m_language and PlayerPrefs, destroys several manager singletons' objects, and reloads
 * scene 0.
 */
using UnityEngine;
using DefineCurlliard;

public class TempFontMng : SingletonMonoBehaviour<TempFontMng>
{
	public Font[] fonts;

	private Langauge changingLangauge;

	public void ChangeLangauge()
	{
		Define.m_language = changingLangauge;

		PlayerPrefs.SetInt("CurlliardLanguage", (int)Define.m_language);

		DestroyImmediate (GoogleAnalyticsMng.Instance.gameObject);
		DestroyImmediate (GameCenterMng.Instance.gameObject);
		DestroyImmediate (BGMMng.Instance.gameObject);
		DestroyImmediate (DataTableManager.Instance.gameObject);
		DestroyImmediate (GoogleAdsMng.Instance.gameObject);
		DestroyImmediate (PurchaseMng.Instance.gameObject);

		Application.LoadLevel(0);
	}

	public void SetChangingLangauge(int langauge)
	{
		changingLangauge = (Langauge)langauge;
	}
}

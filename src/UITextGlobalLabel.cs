/*
 * Fills the UILabel on this GameObject at Start with a string from the UI text table, chosen by
 * text_id and the current language, and sets its font from TempFontMng's font list.
 */
using UnityEngine;

public class UITextGlobalLabel : MonoBehaviour
{
	public int text_id;

	private UILabel _label = null;
	[HideInInspector]
	[SerializeField]
	public UILabel label
	{
		// Looks the component up on first access and caches it; it looks again while none is
		// found.
		get
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
				
			}
			return _label;
		}
	}

	public bool bUpper = false;
	public bool invertFont = false;

	protected virtual void Start()
	{
		if (label == null)
			return;
		if (SingletonMonoBehaviour<TempFontMng>.Instance == null)
			return;

		DefineCurlliard.Langauge language = DefineCurlliard.Define.m_language;
		// Swaps index 0 and 1: (0+1)%2 is 1 and (1+1)%2 is 0, so only the first two fonts are ever
		// picked.
		if(invertFont)
			language = (DefineCurlliard.Langauge)(((int)language + 1) % 2); 
		label.trueTypeFont = SingletonMonoBehaviour<TempFontMng>.Instance.fonts[(int)language];

		// The text follows the real language, not the inverted one, so invertFont changes only the
		// font.
		switch (DefineCurlliard.Define.m_language)
		{
			case DefineCurlliard.Langauge.KOREA:
				if (bUpper)
				{
					// Uppercasing runs first, then literal backslash-n pairs from the table become
					// real line breaks.
					label.text = DataTableManager.Instance.GetUITextInfo(text_id.ToString()).m_Text.ToUpper().Replace("\\n", "\n");
				}
				else
				{
					label.text = DataTableManager.Instance.GetUITextInfo(text_id.ToString()).m_Text.Replace("\\n", "\n");
				}
				break;
			case DefineCurlliard.Langauge.ENGLISH:
				if (bUpper)
				{
					label.text = DataTableManager.Instance.GetUITextInfo(text_id.ToString()).m_Text_ENG.ToUpper().Replace("\\n", "\n");
				}
				else
				{
					label.text = DataTableManager.Instance.GetUITextInfo(text_id.ToString()).m_Text_ENG.Replace("\\n", "\n");
				}
				break;
		}
	}
}

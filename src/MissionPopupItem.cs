/*
 * Fills one mission row with a background colour, a complete mark, the coin amount, and a
 * data-table text in the current language followed by the coin amount.
 */
using UnityEngine;

public class MissionPopupItem : MonoBehaviour 
{
	public UISprite spriteBg;
	public GameObject spriteComplete;
	public UILabel labelMission;
	public UILabel labelCoin;

	public int globalMissionLabelId;

	public void Setting( Color color, bool complete, int coin )
	{
		spriteBg.color = color;
		spriteComplete.SetActive( complete );
		labelCoin.text = coin.ToString();
		// The language enum value is used as the index into the font manager's fonts.
		labelMission.trueTypeFont = SingletonMonoBehaviour<TempFontMng>.Instance.fonts[ (int)DefineCurlliard.Define.m_language ];
		switch( DefineCurlliard.Define.m_language )
		{
		case DefineCurlliard.Langauge.KOREA:
			// The table text holds a literal backslash-n, which is turned into a real line break
			// here. For any language besides these two, the text is left unchanged.
			labelMission.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetUITextInfo( globalMissionLabelId.ToString() ).m_Text.Replace("\\n", "\n") + coin.ToString();
			break;
		case DefineCurlliard.Langauge.ENGLISH:
			labelMission.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetUITextInfo( globalMissionLabelId.ToString() ).m_Text_ENG.Replace("\\n", "\n") + coin.ToString();
			break;
		}
	}
}

/*
 * Lays out the pool table to fit the current map size and manages the goal-circle effects.
 * ThemeSetting runs through the base class when the map size is set. It places and sizes the four
 * bounce-edge widgets, widens the background, and clones the two outline marker templates along
 * every side. It then reports the edge width to BallMng_valdero. Zone changes step to the next
 * goal-circle effect once the round passes the active effect's round, retries go back to the
 * first, and circle-size events resize the active one.
 */
using UnityEngine;

public class DefPoolThemeObj : PoolThemeObj 
{
	/// <summary>
	/// Markers per vertical side, counting both ends, giving 8 gaps between the top and bottom
	/// rows.
	/// </summary>
	private const int OUTLINE_PLUS_V_NUM = 9;

	public UIWidget widgetBackground;
	public UIWidget[] sprBounces;
	public GoalCirclePlusEffect[] arGoalCircleEffects; 

	/// <summary>
	/// Two templates whose starting y positions set the top and bottom rows; clones alternate
	/// between them.
	/// </summary>
	public GameObject[] outlinePlus = new GameObject[2];

	private float outPlusTop;
	private float outPlusBot;

	private int curGoalEffectIdx = 0;

	protected override void RegistToObserver()
	{
		base.RegistToObserver();

		BallMng_valdero.Instance.RegistObserver(this, OnChangedZone, BallMng_valdero.Event.ChangedZone);
		BallMng_valdero.Instance.RegistObserver(this, OnRetryGame, BallMng_valdero.Event.RetriedGame);
		BallMng_valdero.Instance.RegistObserver(this, OnCircleSize, BallMng_valdero.Event.ChangedCircleSize);
	}

	protected override void DeregistFromObserver()
	{
		base.DeregistFromObserver();

		if (BallMng_valdero.Instance != null) {
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.ChangedZone);
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.RetriedGame);
			BallMng_valdero.Instance.DeregistObserver (this, BallMng_valdero.Event.ChangedCircleSize);
		}
	}

	void OnChangedZone(object result)
	{
		int round = (int)result;

		// Advances at most one step per event and never past the last effect. For example, if the
		// first effect's round is 3, round 4 moves to index 1.
		if (arGoalCircleEffects != null && curGoalEffectIdx < arGoalCircleEffects.Length - 1 && round > arGoalCircleEffects[curGoalEffectIdx].round)
		{
			arGoalCircleEffects[curGoalEffectIdx].gameObject.SetActive(false);

			++curGoalEffectIdx;

			arGoalCircleEffects[curGoalEffectIdx].ResetSize();
			arGoalCircleEffects[curGoalEffectIdx].gameObject.SetActive(true);
		}
	}

	void OnRetryGame(object result)
	{
		if (arGoalCircleEffects != null && arGoalCircleEffects.Length > 0)
		{
			curGoalEffectIdx = 0;
			arGoalCircleEffects[0].gameObject.SetActive(true);

			for (int i = 1; i < arGoalCircleEffects.Length; ++i)
			{
				arGoalCircleEffects[i].gameObject.SetActive(false);			
			}

			arGoalCircleEffects[0].ResetSize();
		}
	}

	void OnCircleSize(object result)
	{
		Vector3 size = (Vector3) result;

		// The new ratio is c + (curRadiusRatio - c) * z, so z = 0 gives c and z = 1 keeps the
		// current ratio. For example, x = 2, y = 4, curRadiusRatio 0.8 and z = 0.5 give 0.5 + 0.3
		// * 0.5 = 0.65.
		float c = size.x / size.y;
		float offset = arGoalCircleEffects[curGoalEffectIdx].curRadiusRatio - c;

		arGoalCircleEffects[curGoalEffectIdx].UpdateSize(offset * size.z + c);
	}

	public override void ThemeSetting()
	{
		// Elements 0 and 1 are the left and right edges; 2 and 3 are the top and bottom edges.
		// Each is shifted so its outer side lies on the map border around the origin, then
		// stretched along the full map height or width.
		int mapWidth = BallMng_valdero.Instance.mapWidth;
		int mapHeight = BallMng_valdero.Instance.mapHeight;

		// update bound pos and size

		sprBounces[0].transform.localPosition = new Vector3(-mapWidth/2f + sprBounces[0].width/2f, 0);
		sprBounces[1].transform.localPosition = new Vector3(mapWidth/2f - sprBounces[1].width/2f, 0);

		sprBounces[2].transform.localPosition = new Vector3(0, mapHeight/2f - sprBounces[2].height/2f, 0);
		sprBounces[3].transform.localPosition = new Vector3(0, -mapHeight/2f + sprBounces[3].height/2f, 0);

		sprBounces[0].height = mapHeight;
		sprBounces[1].height = mapHeight;
		sprBounces[2].width = mapWidth;
		sprBounces[3].width = mapWidth;

		// setting outline pluses

		outPlusTop = outlinePlus[0].transform.localPosition.y;
		outPlusBot = outlinePlus[1].transform.localPosition.y;

		// Both gaps are measured before the templates move. gapX is the template's distance from
		// the old background's left edge, read before the width is overwritten. For example, a top
		// at 400 and a bottom at 0 give gapY = 400 / 8 = 50.
		float gapY = (outPlusTop - outPlusBot) / (OUTLINE_PLUS_V_NUM - 1);
		float gapX = widgetBackground.width / 2f + outlinePlus[0].transform.localPosition.x;

		widgetBackground.width = mapWidth;

		// left top outline
		Vector3 pos = new Vector3(-mapWidth/2f + gapX, outPlusTop);
		outlinePlus[0].transform.localPosition = pos;

		Transform parent = outlinePlus[0].transform.parent;

		pos.y -= gapY;
		// The second template moves to one gap below the top rather than staying at the bottom
		// row.
		outlinePlus[1].transform.localPosition = pos;

		bool bEven = true;

		// Clones fill rows 2 to 8, starting with template 0, so the last one lands at outPlusTop -
		// 8 * gapY, which equals outPlusBot.
		for (int i = 2; i < OUTLINE_PLUS_V_NUM; ++i)
		{			
			pos.y -= gapY;

			GameObject plus = Instantiate(outlinePlus[bEven ? 0 : 1]) as GameObject;
			bEven = !bEven;
			plus.transform.parent = parent;
			plus.transform.localScale = Vector3.one;
			plus.transform.localPosition = pos;
		}

		// right top & bot outline

		pos = new Vector3(mapWidth/2f - gapX, outPlusTop);

		bEven = true;
		// The right column gets 9 fresh clones from top to bottom, mirrored across the centre by
		// gapX.
		for (int i = 0; i < OUTLINE_PLUS_V_NUM; ++i)
		{			
			GameObject plus = Instantiate(outlinePlus[bEven ? 0 : 1]) as GameObject;
			bEven = !bEven;
			plus.transform.parent = parent;
			plus.transform.localScale = Vector3.one;
			plus.transform.localPosition = pos;
			
			pos.y -= gapY;
		}

		// left & right outline
		int hNum = (int) (mapWidth / gapY);
		// The horizontal count comes from mapWidth / gapY and is made even by picking the
		// neighbouring count whose spacing is closer to gapY. For example, width 350 and gapY 50
		// give 7, which is odd; 350/8 = 43.75 is nearer to 50 than 350/6 ≈ 58.3, so 8 is chosen.
		float hGapY = mapWidth / (float) hNum;

		if (hNum % 2 == 1)
		{
			float hGapY2 = mapWidth / (float) (hNum + 1);
			float hGapY3 = mapWidth / (float) (hNum - 1);

			if (Mathf.Abs(gapY - hGapY2) <= Mathf.Abs(gapY - hGapY3))
			{
				hGapY = hGapY2;
				hNum++;
			}
			else 
			{
				hGapY = hGapY3;
				hNum--;
			}
		}

		// Places hNum - 1 markers along the top row, stepping right by hGapY and starting with
		// template 1.
		pos = new Vector3(-mapWidth/2f - gapX + hGapY, outPlusTop);

		bEven = false;
		for (int i = 1; i < hNum; ++i)
		{			
			GameObject plus = Instantiate(outlinePlus[bEven ? 0 : 1]) as GameObject;
			bEven = !bEven;
			plus.transform.parent = parent;
			plus.transform.localScale = Vector3.one;
			plus.transform.localPosition = pos;
			
			pos.x += hGapY;
		}

		pos = new Vector3(-mapWidth/2f - gapX + hGapY, outPlusBot);

		bEven = false;
		for (int i = 1; i < hNum; ++i)
		{			
			GameObject plus = Instantiate(outlinePlus[bEven ? 0 : 1]) as GameObject;
			bEven = !bEven;
			plus.transform.parent = parent;
			plus.transform.localScale = Vector3.one;
			plus.transform.localPosition = pos;
			
			pos.x += hGapY;
		}

		int sprWidth = sprBounces[0].width;
		// The left edge widget's width is passed on as the bound size.
		BallMng_valdero.Instance.UpdateBoundSize(sprWidth);

		if (arGoalCircleEffects != null && arGoalCircleEffects.Length > 0)
		{
			arGoalCircleEffects[0].gameObject.SetActive(true);
		}
	}
}

/*
 * Tracks which page of a horizontal scroll view is showing and colors the matching indicator
 * sprite, changing it only while no finger touches the screen, and sends "PageOver" to the FSM
 * once when the user drags past the last page.
 */
using UnityEngine;

public class PageScroll : MonoBehaviour
{
	public int pageUnit = 0;
	public float closeThreshold = 50f;

	public Transform scrollView = null;
	public Color curPageColor;
	public Color pageColor;
	public UISprite[] pageSprites = null;

	public PlayMakerFSM fsm = null;

	int prevPage = 0;
	int totalPage = 0;

	bool hide = true;

	void Start()
	{
		totalPage = pageSprites != null ? pageSprites.Length : 0;
	}

	void Update()
	{
		bool dragging = 0 != Input.touchCount;

		Vector3 pos = scrollView.localPosition;
		int newPage = 0;
		float max = pageUnit * ( totalPage - 1 ) + closeThreshold;
		// Dragging beyond the last page by more than closeThreshold counts as page totalPage,
		// which moves no indicator and only triggers PageOver.
		if( prevPage == totalPage - 1 && pos.x < -max )
		{
			newPage = totalPage;
		}
		else
		{
			// Rounds to the nearest page: with pageUnit 100 and x = -160, (160 + 50.5) / 100 =
			// 2.105, which gives page 2.
			newPage = (int)( ( -pos.x + pageUnit / 2f + 0.5f ) / pageUnit );
		}
		newPage = Mathf.Max( 0, Mathf.Min( totalPage, newPage ) );

		if( newPage != prevPage && !dragging && newPage < totalPage )
		{
			pageSprites[ prevPage ].color = pageColor;
			pageSprites[ newPage ].color = curPageColor;
			prevPage = newPage;
		}

		if( newPage == totalPage && dragging && !hide )
		{
			hide = true;
			fsm.SendEvent( "PageOver" );

		}
	}

	void OnEnable()
	{
		hide = false;
	}

	void OnDisable()
	{
		hide = true;
	}
}

/*
 * Builds a scrolling list of mission items, one per entry in arColor, on the first enable. It also
 * controls which items are active while the popup shows and hides. While the popup is opening,
 * only the first maxNumInPage items are active and the panel soft-clips. OnEndShow then activates
 * the rest and turns centering on. PrepareHide keeps only the window of items around the centered
 * one and turns clipping off, and OnDisable restores the first page for the next opening.
 */
using UnityEngine;

public class MissionPopup : MonoBehaviour 
{
	public UIPanel panelScroll;
	public CustomUICenterOnChild childCenterObj;
	public MissionPopupItem itemSourceObj;
	public GameObject[] lockObj;
	public Color[] arColor;
	public int missionLabelGlobalId;
	bool initiated;
	float itemGap;
	GameObject[] allItems;
	public int maxNumInPage = 5;

	void Start () 
	{
	
	}
	
	void OnEnable()
	{
		if( !initiated )
		{
			initiated = true;
			// The vertical distance between the source item and the first lock object is used as
			// the spacing between the cloned items.
			itemGap = itemSourceObj.transform.localPosition.y - lockObj[0].transform.localPosition.y;
			if( arColor == null || arColor.Length < 3 )
			{
				throw new UnityException( "Not enough mission color. num: " + arColor.Length );
			}
			allItems = new GameObject[arColor.Length];
			Setting();
		}
		
		panelScroll.clipping = UIDrawCall.Clipping.SoftClip;
		// For example, with 8 items and a page of 5, items 5 to 7 stay hidden until OnEndShow.
		for( int i = maxNumInPage; i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( false );
		}
	}
	
	void OnDisable()
	{
		for( int i = 0; i < maxNumInPage && i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( true );
		}
	}
	
	public void OnEndShow()
	{
		for( int i = maxNumInPage; i < allItems.Length; ++i )
		{
			allItems[i].gameObject.SetActive( true );
		}

		childCenterObj.enabled = true;
	}
	
	public void PrepareHide()
	{
		int centeredIndex = -1;
		for( int i = 0; i < allItems.Length; ++i )
		{
			if( object.ReferenceEquals( childCenterObj.centeredObject, allItems[i] ) ){
				centeredIndex = i;
				break;
			}
		}
		if( centeredIndex < 0 )
		{
			// If no item is centered, the list is treated as centered on the middle of the first
			// page, which is index 2 for a page of 5.
			centeredIndex = maxNumInPage / 2;
		}
		
		int compensation = maxNumInPage / 2;
		// For example, centered on 4 with a page of 5, items 0 and 1 and items 7 onward are
		// hidden, leaving 2 to 6 visible.
		for( int i = 0; i < centeredIndex - compensation; ++i )
		{
			allItems[i].SetActive( false );
		}
		for( int i = centeredIndex + compensation + 1; i < allItems.Length; ++i )
		{
			allItems[i].SetActive( false );
		}
		panelScroll.clipping = UIDrawCall.Clipping.None;
		childCenterObj.enabled = false;
	}
	
	/// <summary>
	/// One item per color: the source item first, then copies of it placed itemGap lower each. Only
	/// the first item can show the current mission as complete.
	/// </summary>
	void Setting()
	{
		for( int i = 0; i < arColor.Length; ++i )
		{
			MissionPopupItem item = itemSourceObj;
			if( i > 0 )
			{
				item = ( Instantiate( itemSourceObj.gameObject ) as GameObject ).GetComponent<MissionPopupItem>();
				item.transform.parent = itemSourceObj.transform.parent;
				item.transform.localScale = itemSourceObj.transform.localScale;
				// Copy i sits i × itemGap below the source item, under the same parent.
				item.transform.localPosition = itemSourceObj.transform.localPosition - new Vector3( 0, itemGap * i, 0 );
			}
			item.globalMissionLabelId = missionLabelGlobalId;
			item.Setting( arColor[i], i == 0 && MissionMng.Instance.isComplete, MissionMng.Instance.missionRewardCoin );
			allItems[i] = item.gameObject;
		}
	}
}

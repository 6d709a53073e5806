using UnityEngine;

/// <summary>
/// Attaching this script to an object will make the scroll view automatically center on the child closest to the scroll view's center after it loses momentum.
/// Should be attached to a panel right above the object with a Table or Grid, not to the object itself.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View on Child")]
public class CustomUICenterOnChild : MonoBehaviour
{
	/// <summary>
	/// Delegate for the callback triggered when the centering operation finishes.
	/// </summary>

	public delegate void OnCenterCallback (GameObject centeredObject);
	
	/// <summary>
	/// Half of this many children at each end are never picked, so edge items cannot become the
	/// centre.
	/// </summary>
	public int		numInPage		  = 3;
	/// <summary>
	/// The target centre is a fixed y value given in world space, not the panel's own centre.
	/// </summary>
	public float	panelCenterY;
	public float	springStrength    = 8f;
	public float	nextPageThreshold;
	public SpringPanel.OnFinished	onFinished;
	public OnCenterCallback			onCenter;
	
	UIScrollView	mScrollView;
	GameObject		mCenteredObject;
	
	public GameObject centeredObject { get { return mCenteredObject; } }
	
	void OnEnable()
	{
		Recenter();

		if (mScrollView)
		{
			// Assignment replaces any other onDragFinished handler on the scroll view.
			mScrollView.onDragFinished = OnDragFinished;
		}
	}
	
	void OnDisable()
	{
		if (mScrollView)
		{
			mScrollView.onDragFinished -= OnDragFinished;
		}
	}
	
	void OnDragFinished () 
	{
		if (enabled) Recenter();
	}
	
	void OnValidate()
	{
		// Kept positive because it is compared against both +threshold and -threshold.
		nextPageThreshold = Mathf.Abs(nextPageThreshold);
	}
	
	/// <summary>
	/// Recenter the draggable list on the center-most child.
	/// </summary>
	[ContextMenu("Execute")]
	public void Recenter ()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			else 
			{
				// Found once and cached, so these hooks are set only on the first call.
				mScrollView.onDragFinished = OnDragFinished;
				
				if (mScrollView.horizontalScrollBar != null)
				{
					mScrollView.horizontalScrollBar.onDragFinished = OnDragFinished;
				}
				
				if (mScrollView.verticalScrollBar != null)
				{
					mScrollView.verticalScrollBar.onDragFinished = OnDragFinished;
				}				
			}
		}
		
		if (mScrollView.panel == null) return;

		Transform	t				= transform;
		
		if (t.childCount == 0)  return;
		
		Vector3		panelCenter		= new Vector3( 0, panelCenterY,	0);

		// Leftover momentum is damped into an offset that shifts the point used to pick the child,
		// so a flick favours the child it was heading toward; the momentum is then cleared.
		Vector3		origOffset      = mScrollView.currentMomentum * mScrollView.momentumAmount;
		Vector3		modOffset       = NGUIMath.SpringDampen(ref origOffset, 9f, 2f);		
		Vector3     centerPosition	= panelCenter - modOffset * 0.05f;
		mScrollView.currentMomentum = Vector3.zero;
		
		float		minDistance		= float.MaxValue;
		Transform	centerChild		= null;
		int			centerIndex		= 0;
		
		// With numInPage 3 and 10 children, only indices 1 to 8 are checked.
		int startIdx = numInPage / 2;
		int endIdx = t.childCount - numInPage / 2;
		for (int i = startIdx ; i < endIdx ; i ++)
		{
			Transform	child = t.GetChild(i);

			if (!child.gameObject.activeInHierarchy) 
			{
				continue;
			}
			
			float distance		=  Vector3.SqrMagnitude(child.position - centerPosition);
			
			if (distance < minDistance)
			{
				minDistance		= distance;
				centerChild		= child;
				centerIndex		= i;
			}
		}
		
		// When a drag ends on the same child, a drag longer than the threshold moves one child, within
		// the checked range; a positive delta picks the previous child, a negative one the next.
		if (nextPageThreshold > 0f && UICamera.currentTouch != null && mCenteredObject != null && mCenteredObject.transform == t.GetChild(centerIndex))
		{
			Vector2	totalDelta	= UICamera.currentTouch.totalDelta;
			float moveDelta 	= 0;
			
			switch (mScrollView.movement)
			{
			case UIScrollView.Movement.Horizontal:
				moveDelta = totalDelta.x;
				break;

			case UIScrollView.Movement.Vertical:
				moveDelta = totalDelta.y;
				break;
			
			default:
				moveDelta = totalDelta.magnitude;
				break;
			}
				
			if (moveDelta > nextPageThreshold)
			{
				if (centerIndex > startIdx)
				{
					centerChild	= t.GetChild(centerIndex - 1);
				}
			}
			else if (moveDelta < -nextPageThreshold)
			{
				if (centerIndex < endIdx - 1)
				{
					centerChild		= t.GetChild(centerIndex + 1);
				}
			}
		}
		
		// A null child, from all candidates being inactive, clears the centred object.
		CenterOn(centerChild, panelCenter);
	}

	void CenterOn (Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			mCenteredObject = target.gameObject;
				
			// Both points are turned into panel space so the offset can be applied to the panel's
			// local position.
			Vector3 worldPanelPos	= panelTrans.InverseTransformPoint( target.position );
			Vector3 worldPanelCenter= panelTrans.InverseTransformPoint( panelCenter );
			Vector3 offset = worldPanelPos - worldPanelCenter;
			
			// Movement on a locked axis is dropped so the spring moves only along allowed
			// directions.
			if (!mScrollView.canMoveHorizontally) offset.x = 0f;
			if (!mScrollView.canMoveVertically) offset.y = 0f;
			offset.z = 0f;
			
			SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else
		{
			mCenteredObject = null;
		}
	
		// onCenter runs even when nothing was centred, and then receives null.
		if (onCenter != null) onCenter(mCenteredObject);
	}

	/// <summary>
	/// This overload centres on the panel's visible middle, not on panelCenterY.
	/// </summary>
	public void CenterOn (Transform target)
	{
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			// worldCorners[0] and [2] are opposite corners, so their midpoint is the centre.
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			CenterOn(target, panelCenter);
		}
	}
}

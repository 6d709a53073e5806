/*
 * Drops trail markers behind the ball. The children of this object form a pool, and each time the
 * ball's summed movement exceeds 5 units, one pooled child is shown at the ball's position. Shown
 * markers age by frame time and go back to the pool, hidden, once past 0.2 seconds.
 */
using UnityEngine;

public class TrailShadowsMng : MonoBehaviour 
{
	class ShadowLightsInfo
	{
		public Transform trs;
		/// <summary>
		/// Seconds since the marker was shown; reset to 0 when it returns to the pool.
		/// </summary>
		public float time;
	}

	public Transform trsBall;

	private int checkCount;
	
	private System.Collections.Generic.List<ShadowLightsInfo> listShadows = new System.Collections.Generic.List<ShadowLightsInfo>();
	private System.Collections.Generic.List<ShadowLightsInfo> listShadowLights = new System.Collections.Generic.List<ShadowLightsInfo>();
	private Vector3 currDirection = Vector3.zero;
	private Vector3 currDirectionScale = Vector3.zero;
	private Vector3 currPos = Vector3.zero;
	private Vector3 prevPos = Vector3.zero;
	
	private void Start()
	{
		currPos = trsBall.localPosition;
		prevPos = trsBall.localPosition;
		
		SetShadows();		
	}
	
	private void Update()
	{
		SetCurrentFrameDirection();
		CheckShadowLights();
	}
	
	void SetShadows()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform trs = transform.GetChild(i);
			
			ShadowLightsInfo info = new ShadowLightsInfo();
			info.trs = trs;
			info.time = 0;
			listShadows.Add(info);			
			
			trs.gameObject.SetActive(false);
		}		
	}
	
	void SetCurrentFrameDirection()
	{		
		currPos = trsBall.localPosition;
		currDirection = currPos - prevPos;
		
		// Displacement is summed as a vector, so back-and-forth motion cancels out. For example,
		// three 2-unit steps in one direction reach 6, which is over 5, so a marker spawns and the
		// sum resets to zero. If the pool is empty, the sum keeps growing until a marker returns.
		currDirectionScale += currDirection;
		
		if (currDirectionScale.magnitude > 5 && listShadows.Count > 0)
		{
			currDirectionScale = Vector3.zero;
			
			listShadows[0].trs.gameObject.SetActive(true);
			listShadows[0].trs.localPosition = currPos;
			listShadowLights.Add(listShadows[0]);
			listShadows.RemoveAt(0);			
		}
		
		prevPos = currPos;
	}

	void CheckShadowLights()
	{
		for(int i = 0; i < listShadowLights.Count; i++)
		{
			// Age is checked before adding this frame's time, so a marker stays visible for at
			// least one frame past 0.2 seconds.
			if (listShadowLights[i].time > 0.2f)
			{
				listShadowLights[i].time = 0;
				
				listShadows.Add(listShadowLights[i]);		
				listShadowLights[i].trs.gameObject.SetActive(false);					
				listShadowLights.RemoveAt(i);
			}
			else
			{
				listShadowLights[i].time += Time.deltaTime;
			}
		}
	}
}

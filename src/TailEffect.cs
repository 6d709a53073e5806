using UnityEngine;

/// <summary>
/// 공에 꼬리 이펙트 스크립트
/// 꼬리 이펙트는 fsm에서 제어한다.
/// </summary>
public class TailEffect : MonoBehaviour
{
	/// <summary>
	/// 그림자의 Transform.
	/// </summary>
	public Transform[] shadows;

	/// <summary>
	/// 공의 Transform.
	/// </summary>
	public Transform target;

	/// <summary>
	/// 초기 공의 위치.
	/// </summary>
	private Vector2 prevPos;

	/// <summary>
	/// 다음에 이펙트로 재생할 그림자.
	/// </summary>
	private int curIdx;

	/// <summary>
	/// 이 값보다 멀어질 때마다 그림자 이펙트를 재생.
	/// </summary>
	public float thresholdDistance = 5;

	/// <summary>
	/// 그림자가 숨겨지는 시간.
	/// </summary>
	public float shadowHideTime = 2;

	private bool play { get; set; }

	/// <summary>
	/// PlayMakerFSM에서 공유받은 변수를 제어하기 위해 초기화. 
	/// </summary>
	public void Initiate()
	{
		// Each shadow needs a PlayMakerFSM with a float variable named "hideTime".
		for (int i = 0; i < shadows.Length; ++i)
		{
			PlayMakerFSM fsm = shadows[i].GetComponent<PlayMakerFSM>();

			fsm.FsmVariables.GetFsmFloat("hideTime").Value = shadowHideTime;
		}
	}

	/// <summary>
	/// 꼬리 이펙트 재생.
	/// </summary>
	public void Play()
	{
		play = true;

		// Measuring restarts from the current position so movement before Play leaves no shadows.
		prevPos = target.localPosition;
	}

	/// <summary>
	/// 꼬리 이펙트 멈춤.
	/// </summary>
	public void Stop()
	{
		play = false;

		for (int i = 0; i < shadows.Length; ++i)
		{
			shadows[i].localPosition = Vector3.zero;

			shadows[i].gameObject.SetActive(false);
		}
	}

	private void FixedUpdate()
	{
		if (play)
		{
			Vector2 currPos = target.localPosition;

			// One frame's travel can cover several threshold steps, so the loop below may place
			// more than one shadow.
			Vector2 pDir = currPos - prevPos;

			float dist = pDir.magnitude;

			if (dist >= thresholdDistance)
			{
				pDir.Normalize();

				int i = 0;
				while(dist >= thresholdDistance)
				{
					// The first shadow sits on prevPos itself (i starts at 0), then one step
					// further for each later shadow.
					shadows[curIdx].localPosition = prevPos + pDir * thresholdDistance * i;
					// Deactivating first makes an already visible shadow restart its effect.
					shadows[curIdx].gameObject.SetActive(false);
					shadows[curIdx].gameObject.SetActive(true);

					dist -= thresholdDistance;
					i++;

					curIdx++;
					// Shadows are reused round-robin, so a fast ball overwrites the oldest one.
					if (curIdx >= shadows.Length)
					{
						curIdx = 0;
					}
				}

				// Leftover distance under the threshold carries into the next frame.
				prevPos += pDir * thresholdDistance * i;
			}
		}
	}
}

/*
 * Counts each 2D collision of this ball on mng.blockCount and plays a sound. For walls tagged
 * BounceLeft, BounceRight, BounceTop or BounceBottom, it restarts the matching effect, placed on
 * that wall at the contact point.
 */
using UnityEngine;

public class BallState : MonoBehaviour
{
	public BallMng mng;
	public PlayMakerFSM fsmSound;
	public Transform[] arTrsBounce;
	public GameObject[] arBounceEffects;

	private enum BounceAnchor
	{
		BounceLeft,
		BounceRight,
		BounceTop,
		BounceBottom,
	}
	private Transform trs;

	private Vector3 vec2EfPos = Vector3.zero;

	void Start()
	{
		trs = transform;
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		// Every collision raises the count, whatever its tag; only the four wall tags place an
		// effect.
		mng.blockCount++;
		fsmSound.SendEvent("Event_Sound");
		switch (coll.gameObject.tag)
		{
			case "BounceLeft":
				StartBounceEffect((int)BounceAnchor.BounceLeft, coll);
				break;
			case "BounceRight":
				StartBounceEffect((int)BounceAnchor.BounceRight, coll);
				break;
			case "BounceTop":
				StartBounceEffect((int)BounceAnchor.BounceTop, coll);
				break;
			case "BounceBottom":
				StartBounceEffect((int)BounceAnchor.BounceBottom, coll);
				break;
		}
	}

	private void StartBounceEffect(int state, Collision2D coll)
	{
		// Both arrays are indexed in BounceAnchor order and need four entries; deactivating first
		// restarts an effect that is already playing.
		GameObject obj = arBounceEffects[state];
		if (obj.activeSelf)
			obj.SetActive(false);

		obj.SetActive(true);

		ContactPoint2D cp = coll.contacts[0];
		// Side walls take x from the wall anchor and y from the first contact point; top and
		// bottom take the reverse.
		switch (state)
		{
			case (int)BounceAnchor.BounceLeft:
				vec2EfPos.Set(arTrsBounce[state].position.x, cp.point.y, 0.0f);
				break;
			case (int)BounceAnchor.BounceRight:
				vec2EfPos.Set(arTrsBounce[state].position.x, cp.point.y, 0.0f);
				break;
			case (int)BounceAnchor.BounceTop:
				vec2EfPos.Set(cp.point.x, arTrsBounce[state].position.y, 0.0f);
				break;
			case (int)BounceAnchor.BounceBottom:
				vec2EfPos.Set(cp.point.x, arTrsBounce[state].position.y, 0.0f);
				break;
		}
		obj.transform.position = vec2EfPos;
	}
}

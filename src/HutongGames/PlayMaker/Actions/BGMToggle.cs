/*
 * On state entry, passes the on flag to the BGMMng singleton's PlayBGM when that instance exists,
 * then finishes at once.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	public class BGMToggle : FsmStateAction
	{
		public bool on;

		public override void Reset()
		{
			on = false;
		}

		public override void OnEnter()
		{
            if (SingletonMonoBehaviour<BGMMng>.Instance != null) 
            {
                SingletonMonoBehaviour<BGMMng>.Instance.PlayBGM(on);
            }
			Finish();
		}

	}
}

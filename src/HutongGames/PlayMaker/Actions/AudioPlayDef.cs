/*
 * Plays the AudioSource on the action's owner target when the state is entered. Finish is reached
 * only when no target or AudioSource is found, so a successful play leaves the action unfinished.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	public class AudioPlayDef : FsmStateAction
	{
		[CheckForComponent(typeof(AudioSource))]
		public FsmOwnerDefault gameObject;

		AudioSource audio;

		public override void Reset()
		{
            gameObject = null;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go != null)
			{
				audio = go.audio;
				if (audio != null)
				{
					 audio.Play();
					 return;
				}
			}
		    Finish();
		}

	}
}

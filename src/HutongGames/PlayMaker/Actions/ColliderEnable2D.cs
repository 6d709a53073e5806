/*
 * Sets the enabled flag of the target's 2D collider to this action's enabled field, on entry and
 * again on each update call. Nothing happens when the target or its collider2D is missing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Set collider2D enabled.")]
	public class ColliderEnable2D : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		
		public bool enabled;

		public override void Reset()
		{
			gameObject = null;
			enabled = false;
		}

		public override void OnEnter()
		{
            Enter();
            Finish();
		}

        public override void OnUpdate()
        {
            Enter();
        }

        private void Enter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if(go != null && go.collider2D != null){
                go.collider2D.enabled = enabled;
            }
        }

	}
}

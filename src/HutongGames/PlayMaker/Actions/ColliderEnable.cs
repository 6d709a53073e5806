/*
 * Sets the enabled flag of the target's 3D collider to this action's enabled field, once on entry
 * and again on each update call. A missing target or a target without a collider is left
 * untouched.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Set collider enabled.")]
	public class ColliderEnable : FsmStateAction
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
            if(go != null && go.collider != null){
                go.collider.enabled = enabled;
            }
        }

	}
}

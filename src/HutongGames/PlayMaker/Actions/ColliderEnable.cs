namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	[Tooltip("Set collider enabled.")]
	public class ColliderEnable : FsmStateAction
	{
	    public FsmOwnerDefault    gameObject;
	    /// <summary>
	    /// Value written to collider2D.enabled; Reset makes the default disable the collider.
	    /// </summary>
	    public bool               enabled;
        
		public override void Reset()
		{
		    gameObject = null;
		    enabled    = false;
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

	        if (go != null)
	        {
	            // Targets without a 2D collider are skipped without a warning.
	            if (go.collider2D != null)
	            {
	                go.collider2D.enabled = enabled;
	            }
	        }
		}
	}

}

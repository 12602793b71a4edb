using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Log.
	/// </summary>
	[Tooltip("Log.")]
	[ActionCategory("Custom")]
	public class TraceDebugLog : FsmStateAction
	{
		public FsmString	format;
		public FsmInt	val;

		public override void Reset()
		{
			this.format	= null;
			this.val	= null;
		}
	
		public override void OnEnter()
		{
			this.Log();
			base.Finish();
		}

		/// <summary>
		/// Logs on every update as well as on entry.
		/// </summary>
		public override void OnUpdate()
		{
			this.Log();
		}

		private void Log()
		{
			// format is a composite string with val as {0}. A null or empty format logs the bare
			// value.
			if (this.format != null && !string.IsNullOrEmpty(this.format.Value)) {
				Debug.Log(string.Format(this.format.Value, this.val.Value));
			} else {
				Debug.Log(this.val.Value);
			}
		}

	}
}

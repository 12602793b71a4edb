namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	public class ToyRaceUISoundMode : FsmStateAction
	{
		/// <summary>
		/// There is no Reset override, so a new action starts at On, the enum's zero value.
		/// </summary>
		public SoundPlayMode playMode;

		/// <summary>
		/// The sound play/stop mode.
		/// </summary>
		public enum SoundPlayMode
		{
			/// <summary>
			/// ON.
			/// </summary>
			On,
			/// <summary>
			/// OFF.
			/// </summary>
			Off,
		}
	
		public override void OnEnter()
		{
			this.DoPlayMode();
			base.Finish();
		}

		private void DoPlayMode()
		{
			// Values other than On and Off do nothing.
			switch(this.playMode){
				case SoundPlayMode.On:
					DefineUtils.ToyRaceUtil.UIEffectSoundPlay();
					break;
				case SoundPlayMode.Off:
					DefineUtils.ToyRaceUtil.UIEffectSoundStop();
					break;
			}
		}
	}
}

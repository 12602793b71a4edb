namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Custom")]
	public class ToyRaceUIBgmMode : FsmStateAction
	{
		/// <summary>
		/// There is no Reset override, so a new action starts at On, the enum's zero value.
		/// </summary>
		public BgmPlayMode playMode;

		/// <summary>
		/// The bgm play/stop mode.
		/// </summary>
		public enum BgmPlayMode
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
				case BgmPlayMode.On:
					DefineUtils.ToyRaceUtil.UIBgmPlay();
					break;
				case BgmPlayMode.Off:
					DefineUtils.ToyRaceUtil.UIBgmStop();
					break;
			}
		}
	}
}

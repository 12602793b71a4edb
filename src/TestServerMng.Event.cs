public partial class TestServerMng
{
	/// <summary>
	/// TestServerMng tells no observer of anything, so it has no events and Awake makes no observer
	/// lists.
	/// </summary>
	public enum Event
	{
	}
}

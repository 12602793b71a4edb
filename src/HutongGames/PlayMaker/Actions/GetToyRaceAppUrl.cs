namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Stores the app store address from the server address table.
    /// </summary>
    [ActionCategory("Custom")]
    [Tooltip("Get ToyRace App Url.")]
    public class GetToyRaceAppUrl : FsmStateAction
    {
        public FsmString store;

        public override void Reset()
        {
            store = null;
        }

        public override void OnEnter()
        {
            Get();
            Finish();
        }

        public override void OnUpdate()
        {
            Get();
        }

        private void Get()
        {
            // Always reads entry 0 of the server address info.
            store.Value = DataTableManager.Instance.GetServerAddressInfo(0).m_AppstoreURL;
        }
    }
}

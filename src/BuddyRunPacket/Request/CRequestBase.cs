namespace BuddyRunPacket.Request
{
    public class CRequestBase
    {
        public string UKey ;
        public string SKey;
        public string DeviceOS;

        public CRequestBase()
        {
            // UKey defaults to "0"; the other keys start empty.
            UKey = "0";
            SKey = string.Empty;
            DeviceOS = string.Empty;
        }
    }

}

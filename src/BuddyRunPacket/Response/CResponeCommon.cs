namespace BuddyRunPacket.Response
{
    /// <summary>
    /// Base of every reply. ReturnCode "0" means success, "31" an invalid nickname and "100"
    /// server maintenance.
    /// </summary>
    public class CResponeCommon
    {
        public string ReturnCode;
    }
}

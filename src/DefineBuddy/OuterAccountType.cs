namespace DefineBuddy
{
    /// <summary>
    /// The outer (social) account tied to a game account, sent and received as an int.
    /// </summary>
    public enum OuterAccountType
    {
        NONE,
        Facebook,
    }
}

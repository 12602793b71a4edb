namespace DefineBuddy
{
    /// <summary>
    /// One league of the league level table: its key, its name, and its level (the table row).
    /// </summary>
    public class LeagueLevelInfo
    {
        public int key;
        public string name;
        public int level;
    }
}

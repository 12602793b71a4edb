namespace DefineBuddy
{
    /// <summary>
    /// The game's text language, stored as an int in PlayerPrefs "ToyRaceLanguage".
    /// </summary>
    public enum ToyRaceLanguage
    {
        KOREA,
        ENGLISH,
    }
}

using System;

/// <summary>
/// Who runs a race: the character and the name shown for it. Serializable, since the binary
/// record parser reads it back with BinaryFormatter.
/// </summary>
[Serializable]
public class PlayerData
{
    public int characterId;
    public string name;

    public PlayerData(int _characterId, string _name)
    {
        characterId = _characterId;
        name = _name;
    }
}

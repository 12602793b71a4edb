/// <summary>
/// Encrypts request bodies and decrypts reply bodies of the game server: AES-128 text
/// (AESENC.AES) under the current key. Before login the default key is used (RestoreKey); once
/// login has given the account's UKey, the key is the one set from it (SetKey), for every later
/// request and reply. Decoding gives an empty string when the body does not decrypt under the
/// current key.
/// </summary>
public static class HttpEncryptor
{
    private const string m_keyDefault = "BuddyRunHttpDefaultKey";
    private static string m_key = m_keyDefault;

    public static void RestoreKey()
    {
        m_key = m_keyDefault;
    }

    public static void SetKey(string ukey)
    {
        m_key = KeyOf(ukey);
    }

    /// <summary>The key text SetKey takes for a UKey; the default key for null.</summary>
    public static string KeyOf(string ukey)
    {
        return ukey == null ? m_keyDefault : "BuddyRunHttp:" + ukey;
    }

    public static string DataEncoding(string data)
    {
        return AESENC.AES.AESEncrypt128(data, m_key);
    }

    public static string Decoding(string data)
    {
        return AESENC.AES.AESDecrypt128(data, m_key);
    }
}

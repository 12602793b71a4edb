using System;
using System.Security.Cryptography;
using System.Text;

namespace AESENC
{
    /// <summary>
    /// AES-128 (CBC, PKCS7) of UTF-8 text under a text key. The 16-byte key is the start of the
    /// SHA-256 of the key text. The result is Base64 of a random IV followed by the cipher text.
    /// Both calls give an empty string on any failure and never throw.
    /// </summary>
    public class AES
    {
        public static string AESEncrypt128(string plain, string key)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = MakeKey(key);
                    aes.GenerateIV();
                    byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);

                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string AESDecrypt128(string cipher, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipher);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = MakeKey(key);
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                    byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, iv.Length, data.Length - iv.Length), iv);
                    return new UTF8Encoding(false, true).GetString(plain);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static byte[] MakeKey(string key)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            byte[] key128 = new byte[16];
            Buffer.BlockCopy(hash, 0, key128, 0, key128.Length);
            return key128;
        }
    }
}

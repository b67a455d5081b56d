using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES with Base64 text, for the web protocol's optional encryption.
/// </summary>
public class Encoder
{
    private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("YOUR_AES_KEY"));
    private static readonly byte[] _iv = MD5.HashData(Encoding.UTF8.GetBytes("YOUR_AES_IV"));

    public static string AES_encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), _iv));
        }
    }

    public static string AES_decrypt(string cipherText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = _key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), _iv));
        }
    }
}

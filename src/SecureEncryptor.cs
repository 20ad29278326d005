using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// AES-128-CBC (PKCS7 padding) with a fixed key and IV; ciphertext travels as Base64 text. The
/// server uses the same scheme for requests and replies. The Get/Set methods keep their values
/// encrypted in PlayerPrefs.
/// </summary>
public class SecureEncryptor
{
    private readonly byte[] key;
    private readonly byte[] iv;

    public SecureEncryptor(string key, byte[] iv)
    {
        this.key = Encoding.UTF8.GetBytes(key);
        this.iv = iv;
    }

    public string Encrypt(string plainText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }

    public string Encrypt(long value)
    {
        return Encrypt(value.ToString(CultureInfo.InvariantCulture));
    }

    public string Decrypt(string cipherText)
    {
        using (Aes aes = CreateAes())
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            byte[] data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }

    /// <summary>
    /// Returns defaultValue for an empty text or one that does not decrypt to a number.
    /// </summary>
    public long DecryptLong(string cipherText, long defaultValue)
    {
        if (string.IsNullOrEmpty(cipherText))
            return defaultValue;
        long value;
        if (long.TryParse(Decrypt(cipherText), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return value;
        return defaultValue;
    }

    public int GetInt(string key, int defaultValue)
    {
        return (int)DecryptLong(PlayerPrefs.GetString(key, string.Empty), defaultValue);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetString(key, Encrypt(value));
    }

    public string GetString(string key, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(key, string.Empty);
        if (stored.Length == 0)
            return defaultValue;
        return Decrypt(stored);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, Encrypt(value ?? string.Empty));
    }

    private Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = key;
        aes.IV = iv;
        return aes;
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers the scripts call as extension methods: logging, text wrapping, the encrypted JSON
/// payloads of the socket and the web API, invite link data, and formatting.
/// </summary>
public static class ExtentionMethods
{
    public static void Log<T>(this T value)
    {
        Debug.Log(value);
    }

    /// <summary>
    /// Breaks the text into lines of at most width characters at spaces; a longer word gets a line
    /// of its own. Existing line breaks are kept.
    /// </summary>
    public static string WrapText(this string text, int width = 40)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        StringBuilder result = new StringBuilder();
        string[] lines = text.Split('\n');
        for (int l = 0; l < lines.Length; l++)
        {
            if (l > 0)
                result.Append('\n');
            int lineLength = 0;
            foreach (string word in lines[l].Split(' '))
            {
                if (lineLength > 0 && lineLength + 1 + word.Length > width)
                {
                    result.Append('\n');
                    lineLength = 0;
                }
                else if (lineLength > 0)
                {
                    result.Append(' ');
                    lineLength++;
                }
                result.Append(word);
                lineLength += word.Length;
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// A JSON string value holding the encrypted JSON text, as the server expects every payload.
    /// </summary>
    public static JSONObject EncryptJsonObject(this JSONObject obj)
    {
        return JSONObject.CreateStringObject(GameManager.MyEncryptor.Encrypt(obj.ToString()));
    }

    /// <summary>
    /// The JSON object held encrypted in a JSON string value (the server's replies and pushes).
    /// </summary>
    public static JSONObject DecryptJsonObject(this JSONObject obj)
    {
        return new JSONObject(GameManager.MyEncryptor.Decrypt(obj.MyStr));
    }

    /// <summary>
    /// The decrypted text of a web API response; a body that is not ciphertext (an image, an error
    /// page) is returned as it is.
    /// </summary>
    public static string decryptText(WWW request)
    {
        try
        {
            return GameManager.MyEncryptor.Decrypt(request.text.Trim());
        }
        catch (FormatException) { }
        catch (CryptographicException) { }
        return request.text;
    }

    public static string JsonObjectToBase64(this JSONObject obj)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(obj.ToString()));
    }

    public static JSONObject Base64ToJsonObject(this string base64)
    {
        // A '+' turned into a space by URL decoding is put back.
        return new JSONObject(Encoding.UTF8.GetString(Convert.FromBase64String(base64.Trim().Replace(' ', '+'))));
    }

    /// <summary>
    /// The part of a name that text-to-speech can read: ASCII letters, digits and spaces, trimmed.
    /// Empty when there is none.
    /// </summary>
    public static string GetEnglish(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        StringBuilder result = new StringBuilder();
        foreach (char c in text)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == ' ')
                result.Append(c);
        }
        return result.ToString().Trim();
    }

    public static string TimeAgo(this DateTime time)
    {
        TimeSpan span = DateTime.Now - time;
        if (span.TotalSeconds < 60)
            return "just now";
        if (span.TotalMinutes < 60)
            return Plural((int)span.TotalMinutes, "minute") + " ago";
        if (span.TotalHours < 24)
            return Plural((int)span.TotalHours, "hour") + " ago";
        return Plural((int)span.TotalDays, "day") + " ago";
    }

    private static string Plural(int count, string unit)
    {
        return count + " " + unit + (count == 1 ? string.Empty : "s");
    }

    /// <summary>
    /// 400000 gives "400K", 1500000 "1.5M", 2000000000 "2B"; below 1000 the number itself.
    /// </summary>
    public static string ToShortAmount(this long amount)
    {
        long size = Math.Abs(amount);
        if (size >= 1000000000)
            return (amount / 1000000000d).ToString("0.#", CultureInfo.InvariantCulture) + "B";
        if (size >= 1000000)
            return (amount / 1000000d).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        if (size >= 1000)
            return (amount / 1000d).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        return amount.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A new texture holding the largest centred square of the given one.
    /// </summary>
    public static Texture2D CropCenterSqure(this Texture2D texture)
    {
        int size = Math.Min(texture.width, texture.height);
        int left = (texture.width - size) / 2;
        int bottom = (texture.height - size) / 2;
        Color[] source = texture.GetPixels();
        Color[] square = new Color[size * size];
        for (int y = 0; y < size; y++)
        {
            Array.Copy(source, (bottom + y) * texture.width + left, square, y * size, size);
        }
        Texture2D result = new Texture2D(size, size);
        result.SetPixels(square);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with the engine's random numbers.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}

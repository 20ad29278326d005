// Stand-in for the game's server: the payload scheme (Base64 of AES-128-CBC, PKCS7) with the game's key and zero IV.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Crypto
{
    static readonly byte[] Key = Encoding.ASCII.GetBytes("ENCRYPTION_KEY__");
    static readonly byte[] IV = new byte[16];

    // Relaxed escaping keeps '+' and non-ASCII text as they are in the JSON the game parses.
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV));
        }
    }

    public static string Decrypt(string base64)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            // A '+' turned into a space by form decoding is put back.
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64.Trim().Replace(' ', '+')), IV));
        }
    }

    public static string Json(JsonNode node)
    {
        return node.ToJsonString(JsonOptions);
    }

    // A field's text, whether the game sent it as a string or a number.
    public static string Str(JsonNode node)
    {
        if (node == null)
            return string.Empty;
        if (node.GetValueKind() == JsonValueKind.String)
            return node.GetValue<string>();
        return node.ToJsonString();
    }

    public static long Long(JsonNode node)
    {
        if (node == null)
            return 0;
        if (node.GetValueKind() == JsonValueKind.Number)
            return (long)node.GetValue<double>();
        long v;
        long.TryParse(Str(node), out v);
        return v;
    }

    public static JsonObject Reply(int status, string message, JsonNode content = null)
    {
        return new JsonObject { ["StatusCode"] = status, ["Message"] = message, ["Content"] = content ?? new JsonObject() };
    }

    // Long string fields (images, log files) are shortened when a request is printed.
    public static string Print(JsonObject obj)
    {
        JsonObject copy = (JsonObject)obj.DeepClone();
        foreach (KeyValuePair<string, JsonNode> p in obj)
            if (p.Value != null && p.Value.GetValueKind() == JsonValueKind.String && Str(p.Value).Length > 120)
                copy[p.Key] = "(" + Str(p.Value).Length + " chars)";
        return Json(copy);
    }
}

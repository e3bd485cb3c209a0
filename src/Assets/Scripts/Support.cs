/*
 * Static helpers for the web build: salted string hashing, page parameter lookup, query-string
 * building and the page's base address. Parameters are requested as soon as the class initializes,
 * through the static ParameterGetter. Callers should yield on WaitForParameters before calling
 * GetParameter, or they may read an incomplete set and get a warning.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

public class Support
{
    public static string hashKey = "YOUR_HASH_KEY";

    private static string webRoot = string.Empty;
    private static string editorWebRoot = string.Empty;
    /// <summary>
    /// Runs during static initialization, so the parameter request starts on first use of Support.
    /// </summary>
    private static ParameterGetter parameters = ParameterGetter.Create();

    public enum Encryption
    {
        MD5,
        SHA256
    }

    private static SHA256 sha;
    private static MD5 md5;

    private static byte[] GetCrypt(byte[] bytes, Encryption e)
    {
        byte[] hash = null;
        switch (e)
        {
            case Encryption.MD5:
                // Hash objects are created on first use and then reused by later calls.
                if (md5 == null) md5 = MD5.Create();
                hash = md5.ComputeHash(bytes);
                break;
            case Encryption.SHA256:
                if (sha == null) sha = new SHA256Managed();
                hash = sha.ComputeHash(bytes);
                break;
        }
        return hash;
    }

    public static string GetHash(string data)
    {
        return GetHash(data, Encryption.SHA256);
    }

    /// <summary>
    /// Appends hashKey to the data before hashing, then writes each byte as two lowercase hex
    /// digits, so SHA256 gives 64 characters and MD5 gives 32.
    /// </summary>
    public static string GetHash(string data, Encryption e)
    {
        StringBuilder s = new StringBuilder();
        s.Append(data);
        s.Append(hashKey);
        byte[] hash = GetCrypt(Encoding.Default.GetBytes(s.ToString()), e);
        s.Length = 0;
        for (int i = 0; i < hash.Length; i++)
        {
            s.Append(hash[i].ToString("x2"));
        }
        return s.ToString();
    }

    public static Coroutine WaitForParameters()
    {
        return parameters.WaitForParameters();
    }

    public static string GetParameter(string s)
    {
        return GetParameter(s, string.Empty);
    }

    public static string GetParameter(string s, string defaultValue)
    {
        string o;
        if (parameters.parameters.TryGetValue(s, out o)) return o;
        return defaultValue;
    }

    public static string MakeQuery(Dictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count < 1) return string.Empty;
        StringBuilder query = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in parameters)
        {
            query.Append('&').Append(pair.Key).Append('=').Append(WWW.EscapeURL(pair.Value));
        }
        // Every pair is prefixed with '&', and only the first one is turned into '?': {a:1, b:2}
        // gives "?a=1&b=2". Only values are escaped.
        return query.Replace('&', '?', 0, 1).ToString();
    }

    public static string baseUrl
    {
        get { return string.Empty; }
    }

    public static string absoluteAddress
    {
        get
        {
            if (Application.isEditor) return editorWebRoot;
            if (webRoot == null || webRoot == string.Empty)
            {
                // Keeps everything up to and including the last '/', so "x/y/game.unity3d" gives
                // "x/y/", and caches the result.
                int i = Application.absoluteURL.LastIndexOf('/');
                webRoot = Application.absoluteURL.Substring(0, i + 1);
            }
            return webRoot;
        }
    }
}

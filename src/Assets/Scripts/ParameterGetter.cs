/*
 * Gets the hosting web page's parameters into the game. Create builds a persistent GameObject, and
 * ObtainParameters asks the page through ExternalCall to send its query string back to
 * ReceiveParameters, which parses it and sets ready. WaitForParameters yields until that happens,
 * and reading parameters earlier logs a warning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParameterGetter : MonoBehaviour
{
    /// <summary>
    /// The object's name is passed to the page along with the receiving method's name, so the reply
    /// can target this object.
    /// </summary>
    public static string goName = "Parameters";
    public bool ready;
    private Dictionary<string, string> _parameters = new Dictionary<string, string>();

    public Dictionary<string, string> parameters
    {
        get
        {
            if (!ready) Debug.LogWarning("Not ready!");
            return _parameters;
        }
    }

    public void ObtainParameters()
    {
        Application.ExternalCall("sendInitVariables", goName, "ReceiveParameters");
    }

    public void ReceiveParameters(string query)
    {
        string[] keyValuePairs = query.Split('&');
        foreach (string keyValuePair in keyValuePairs)
        {
            string[] keyValue = keyValuePair.Split('=');
            // Pairs without exactly one '=' are skipped, such as "flag" or "a=b=c". Keys and
            // values are URL-unescaped and trimmed, and a repeated key keeps its last value.
            if (keyValue.Length == 2) _parameters[WWW.UnEscapeURL(keyValue[0]).Trim()] = WWW.UnEscapeURL(keyValue[1]).Trim();
        }
        ready = true;
    }

    static public ParameterGetter Create()
    {
        GameObject obj = new GameObject(goName);
        ParameterGetter p = obj.AddComponent<ParameterGetter>();
        p.ObtainParameters();
        DontDestroyOnLoad(obj);
        return p;
    }

    public Coroutine WaitForParameters()
    {
        return StartCoroutine("WaitImpl");
    }

    IEnumerator WaitImpl()
    {
        while (!ready) yield return null;
    }
}

/*
 * Requests and submits highscores through Application.ExternalCall to functions on the hosting
 * page. The page's replies arrive as strings in OnHighscoresRetrieved and OnHighscoreSubmitted.
 * Both replies are parsed from a URL-encoded key=value form into the results list that the
 * leaderboard reads. Static status strings record the last request and reply for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Highscores : MonoBehaviour
{
    public static string leaderBoardStatusText = "no highscores";
    public static string submitStatusText = string.Empty;
    private Vector2 scroll;

    public void OnHighscoresRetrieved(string data)
    {
        leaderBoardStatusText = "HIGHSCORE LIST CALLBACK - message - '" + data + "'";
        ParseScores(data);
    }

    public void OnHighscoreSubmitted(string data)
    {
        submitStatusText = "HIGHSCORE SUBMISSION CALLBACK - message = '" + data + "'";
        ParseScores(data);
    }

    public bool loadHighscoresOnStart;

    void Start()
    {
        if (loadHighscoresOnStart) RetrieveScores();
    }

    public void RetrieveScores()
    {
        leaderBoardStatusText = "Retrieving highscores from External for game '" + Unity3dProxy.gameIdToLoad + "'";
        Application.ExternalCall("Unity3dProxy.doLoadHighScores", Unity3dProxy.gameIdToLoad);
    }

    /// <summary>
    /// Splits the string on &amp;, then each pair on =, and URL-unescapes and trims both sides. A
    /// pair without = or a repeated key throws, and ParseScores catches it.
    /// </summary>
    private Dictionary<string, string> CreateDictionary(string s)
    {
        var returnValue = new Dictionary<string, string>();
        var pairs = s.Split('&');
        foreach(var pair in pairs)
        {
            var parts = pair.Split('=');
            var key = WWW.UnEscapeURL(parts[0]).Trim();
            var val = WWW.UnEscapeURL(parts[1]).Trim();
            returnValue.Add(key, val);
        }
        return returnValue;
    }

    public List<Result> results = new List<Result>();

    private void ParseScores(string data)
    {
        // The list is replaced before parsing, so a failed parse leaves it empty or holding only
        // the rows parsed before the error.
        results = new List<Result>(10);

        try
        {
            Dictionary<string, string> parsed = CreateDictionary(data);

            // Expects count plus pnN and psN for each row. For example,
            // count=2&pn0=A&ps0=500&pn1=B&ps1=300 gives A at rank 1 with 500 and B at rank 2 with
            // 300.
            int resultCount = int.Parse(parsed["count"]);
            for(int i = 0; i < resultCount; i++)
                results.Add(new Result(parsed, i));
        }
        catch(Exception error)
        {
            Debug.LogWarning("Error while parsing highscore table: "+error);
        }
    }

    private string GetKey(string xml)
    {
        // For <fields tms="abc">, the piece fields tms="abc" splits at = into fields tms and
        // "abc", and removing the quotes leaves abc. Only the text up to the next = is kept as the
        // key.
        string[] components = xml.Split(new [] { '<', '>', '/' }); // all tags & values are delimited
        foreach (string component in components)
            if (component.Contains("="))
            {
                string[] pair = component.Split('=');
                Debug.Log(pair[0]);// log all tag names
                if (pair[0].Contains("tms")) // find the tms tag pair
                {
                    string key = pair[1].Trim(); //(i.e., <fields tms="hash stuff">) ^^^^^^^^
                    key = key.Replace("\"", string.Empty); // get rid of quote chars
                    return key;
                }
            }
        return "<nokey>"; // should never happen
    }

    private int submitScore;
    private int submitLevel;
    public void SubmitScore(int score, int level)
    {
        submitStatusText = "Submitting '" + score + "' of username '" + Unity3dProxy.userNameToSend + " to External...";
        submitScore = score;
        submitLevel = level;
        // The score and level are stored so that UploadKey can send them later along with the key
        // that GetKey extracts.
        Application.ExternalCall("Unity3dProxy.doSubmitHighScore", Unity3dProxy.gameIdToLoad, submitScore, Unity3dProxy.userNameToSend);
    }

    private void UploadKey(string data)
    {
        // Sends the stored level and score as strings together with the key parsed from the given
        // data.
        Application.ExternalCall("SubmitScore", submitLevel.ToString(), submitScore.ToString(), GetKey(data), string.Empty);
    }

    public class Result
    {
        public float score;
        public string name;
        public int rank = -1;

        public Result()
        {
        }
        
        public Result(Dictionary<string, string> d, int index)
        {
            string nameKey = "pn" + index;
            string scoreKey = "ps" + index;

            name = d[nameKey];
            score = float.Parse(d[scoreKey]);
            rank = index + 1;
        }

        public Result(int r, float s, string n)
        {
            rank = r;
            score = s;
            name = n;
        }

        public string screenRank
        {
            get
            {
                // A Result built with the empty constructor has a null name, so all three screen
                // strings come out empty and the row renders blank.
                return (name == null) ? string.Empty : rank.ToString();
            }
        }

        public string screenScore
        {
            get
            {
                return (name == null) ? string.Empty : score.ToString();
            }
        }

        public string screenName
        {
            get
            {
                return (name == null) ? string.Empty : name;
            }
        }
    }
}

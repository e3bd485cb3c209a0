// Stand-in for the web page that hosts the player and its score server: the page's script that Application.ExternalCall reaches.
using System;
using UnityEngine;

public static class Page {
	// The start parameters the page hands the player (its URL's query in the real page).
	public static string gameId = "supahninjas", userName = "guest";

	public static void ExternalCall(string function, object[] args) {
		switch (function) {
		case "sendInitVariables":
			Send((string)args[0], (string)args[1], "gameId=" + WWW.EscapeURL(gameId) + "&userName=" + WWW.EscapeURL(userName));
			break;
		case "Unity3dProxy.doLoadHighScores":
			Send("Unity3dProxy", "onLoadHighScores", ScoreServer.Top(Convert.ToString(args[0])));
			break;
		case "Unity3dProxy.doSubmitHighScore":
			ScoreServer.Submit(Convert.ToString(args[0]), Convert.ToString(args[2]), Convert.ToInt32(args[1]));
			Send("Unity3dProxy", "onSubmitHighScore", ScoreServer.Top(Convert.ToString(args[0])));
			break;
		case "SubmitScore":
			ScoreServer.Submit(gameId, userName, Convert.ToInt32(args[1]));
			break;
		default:
			Debug.LogWarning("Page: no function " + function);
			break;
		}
	}

	static void Send(string receiver, string method, string data) {
		GameObject go = GameObject.Find(receiver);
		if (go == null) Debug.LogWarning("Page: no object " + receiver + " to answer " + method);
		else go.SendMessage(method, data);
	}
}

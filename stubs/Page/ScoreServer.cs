// Stand-in for the web page that hosts the player and its score server: the score lists, kept for the run.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ScoreServer {
	static readonly Dictionary<string, List<KeyValuePair<string, int>>> games = new Dictionary<string, List<KeyValuePair<string, int>>>();

	static List<KeyValuePair<string, int>> Scores(string gameId) {
		List<KeyValuePair<string, int>> l;
		if (!games.TryGetValue(gameId, out l)) games[gameId] = l = new List<KeyValuePair<string, int>>();
		return l;
	}

	// Ranks the score in below the equal or better ones.
	public static void Submit(string gameId, string name, int score) {
		List<KeyValuePair<string, int>> l = Scores(gameId);
		int i = l.FindIndex(s => s.Value < score);
		l.Insert(i < 0 ? l.Count : i, new KeyValuePair<string, int>(name, score));
	}

	// The ten best as "count=n&pn0=name&ps0=score&...", each name URL-escaped, the form Highscores parses.
	public static string Top(string gameId) {
		List<KeyValuePair<string, int>> l = Scores(gameId);
		int n = System.Math.Min(10, l.Count);
		StringBuilder s = new StringBuilder("count=" + n);
		for (int i = 0; i < n; i++) s.Append("&pn" + i + "=" + WWW.EscapeURL(l[i].Key) + "&ps" + i + "=" + l[i].Value);
		return s.ToString();
	}
}

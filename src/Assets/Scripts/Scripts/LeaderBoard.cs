/*
 * Screen that draws a ten-row highscore table with alternating shaded rows, taking rows from the
 * Highscores component or from a generated dummy list. Initialize builds the text styles and asks
 * Highscores to fetch scores. The reply arrives later, and because OnGUI reads the list on every
 * pass, the table fills in once the reply is parsed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class LeaderBoard : GUIScreen
{
    public bool useDummyData = false;
    public string title = "leaderboard";
    public string titleStyleName;
    public string entryStyleName;
    private GUIStyle titleStyle;
    private GUIStyle nameStyle;
    private GUIStyle entryStyle;

    private Texture2D _plainWhite;

    protected string[] namePool = new string[] { "Ayla", "Brix", "Corvin", "Dalto", "Tobo", "Emrik", "Fenna", "Gorim", "Hessel", "Ivor", "Jalte", "Kobus", "Dick", "Sally", "Rod", "Jane", "Freddie", "Bill", "John", "Paul", "Ringo", "George", "Elton", "Prince", "Linus", "Dave", "Rimmer", "Kryten", "Holly", "Cat", "Cassandra", "Ace", "Columbo", "Quincy", "Weird Al", "Lumi", "Pineapple", "Mirel" };

    public Highscores highscores;

    private Texture2D plainWhite {
        get {
            if (_plainWhite == null) {        
                _plainWhite = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                // Multiplying Color.white by 0.3 also scales alpha, so the stripes are a dark gray
                // at 30 percent opacity.
                _plainWhite.SetPixel(0, 0, Color.white * 0.3f);
                _plainWhite.Apply();
            }
            return _plainWhite;
        }
    }


    private List<Highscores.Result> results {
        get {
            if (useDummyData)
                return dummyResults;
            else
                return highscores.results;
        }
    }

    private List<Highscores.Result> _dummyResults;
    private List<Highscores.Result> dummyResults {
        get {
            if (_dummyResults == null) {
                _dummyResults = new List<Highscores.Result>();
                for (int i = 0; i < 10; i++) {
                    // Built once, with ranks 1 to 10 and scores of 10000, 9850 and so on down to
                    // 8650. Names are picked at random from namePool and may repeat.
                    Highscores.Result dummy = new Highscores.Result(i+1, 10000-150*i, (string)Utils.PickRandom(namePool));
                    _dummyResults.Add(dummy);
                }
            }

            return _dummyResults;
        }
    }

    protected override IEnumerator Initialize() {
        // Copies of the named styles are made so that changing alignment, size and font here
        // leaves the shared styles untouched.
        titleStyle = new GUIStyle(GUIStyles.GetStyle(titleStyleName, GUIStyles.GetFont("commerce")));
        titleStyle.alignment = TextAnchor.MiddleCenter;

        entryStyle = new GUIStyle(GUIStyles.GetStyle(entryStyleName, GUIStyles.GetFont("commerce")));
        entryStyle.alignment = TextAnchor.MiddleLeft;
        entryStyle.fontSize = 15;

        nameStyle = new GUIStyle(entryStyle);
        nameStyle.font = GUIStyles.GetFont("bank");

        highscores.RetrieveScores();
		yield break;
	}


    void OnGUI() {
        GUI.color = FadedColor(Color.white);
        Master2D.Image("LEADERBOARD_BG");
        Master2D.TextWithOutline(Master2D.Rectangle("LEADERBOARD_TITLE"), translator.Translate(title).ToUpper(), titleStyle);

        // All ten rows are laid out, and even rows are striped, even when there are fewer results.
        // Rows past results.Count get no text. Columns 1 to 3 hold rank, name and score.
        for(int i = 0; i < 10; i++)
        {
            Rect rect = Master2D.RectangleRow("LEADERBOARD_TABLE", i);
            if (i % 2 == 0)
                GUI.DrawTexture(rect, plainWhite);

            if (i >= results.Count)
                continue;

            Highscores.Result result = results[i];
            Master2D.TextWithDropShadow(Master2D.Rectangle("LEADERBOARD_TABLE", 1, i), result.screenRank.ToUpper(), entryStyle);
            Master2D.TextWithDropShadow(Master2D.Rectangle("LEADERBOARD_TABLE", 2, i), result.screenName.ToUpper(), nameStyle);
            Master2D.TextWithDropShadow(Master2D.Rectangle("LEADERBOARD_TABLE", 3, i), result.screenScore.ToUpper(), entryStyle);
        }
    }
}

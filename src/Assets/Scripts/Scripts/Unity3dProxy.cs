/*
 * Receives highscore replies from the hosting page and forwards the raw data to the component on
 * the object tagged Highscores, which is looked up on each call. The static fields supply the game
 * id and user name that Highscores sends out.
 */
using UnityEngine;

public class Unity3dProxy : MonoBehaviour
{
    
    public static string gameIdToLoad = "null";
    public static string userNameToSend = "null";

    private Highscores highscores;

    private void onSubmitHighScore(string scoreData)
    {
        highscores = GameObject.FindGameObjectWithTag("Highscores").GetComponent<Highscores>();
        highscores.OnHighscoreSubmitted(scoreData);
    }

    private void onLoadHighScores(string scoreData)
    {
        highscores = GameObject.FindGameObjectWithTag("Highscores").GetComponent<Highscores>();
        highscores.OnHighscoresRetrieved(scoreData);
    }
}

/*
 * Keeps the player's score and stats in GameInfo and pushes each score change to the HUD. The
 * score is stored XOR-combined with cypher and recovered by applying the same XOR again. A time
 * bonus is derived from the play time captured by StopClock. A static instance points at the
 * latest Scoring and replaces any earlier one.
 */
using UnityEngine;

public class Scoring : MonoBehaviour
{
    public const uint cypher = 0xA4BF9D3A;

    private float gameTime;

    public float maxTimeBonus = 2500f;
    public float maxTime = 15f * 60f;

    public static Scoring instance = null;

    public int kills {
    	get { return (int) GameInfo.playerStats["kills"]; }
    }

    public int blocks {
        get { return (int) GameInfo.playerStats["blocks"]; }
    }

    public int hits {
        get { return (int) GameInfo.playerStats["hits"]; }
    }

    public int shuriken {
        get { return (int) GameInfo.playerStats["shuriken"]; }
    }

    public float timeBonus {
        get {
            // gameTime stays 0 until StopClock runs, so there is no bonus before then. With
            // maxTime 900 and gameTime 300, t is 600 and the bonus is 600/900 * 2500, about 1667.
            // A time of 900 seconds or more gives 0.
            if (gameTime > 0f) {
                float t = Mathf.Clamp(maxTime - gameTime, 0f, maxTime);
                return t / maxTime * maxTimeBonus;
            }
            return 0f;
        }
    }

    void Start()
    {
        // A newer Scoring takes over by destroying the previous instance's whole GameObject.
        if (instance != null) Utils.SafeDestroy(instance.gameObject);
        instance = this;

        HUD.instance.UpdateScore(score);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public uint score
    {
        get
        {
            return GameInfo.playerScore ^ cypher;
        }
        set
        {
            GameInfo.playerScore = (value ^ cypher);
        }
    }

    public void AddKill()
    {
        GameInfo.playerStats["kills"]++;
    }

    public void AddBlock() {
        GameInfo.playerStats["blocks"]++;
    }

    public void AddHit() {
        GameInfo.playerStats["hits"]++;
    }

    public void AddShuriken() {
        GameInfo.playerStats["shuriken"]++;
    }
    	
    public void AddScore(uint amount) {
        uint value = score + amount;
        GameInfo.playerScore = (value ^ cypher);
        HUD.instance.UpdateScore(score);
    }

    public void StopClock() {
        gameTime = GameInfo.gameTimer.time;
        GameInfo.playerStats["time"] = gameTime;
    }

    public void SubtractScore(uint amount) {
        // Floors the result at 0 instead of going below zero, then raises it to at least
        // playerStartScore.
        uint value = (score > amount) ? score - amount : 0u;
        if (value < GameInfo.playerStartScore) {
            value = GameInfo.playerStartScore;
        }  
        GameInfo.playerScore = (value ^ cypher);
        HUD.instance.UpdateScore(score);
    }
}

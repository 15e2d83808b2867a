/*
 * Keeps a leaderboard in PlayerPrefs as numbered name and score keys plus a count key; AddScore
 * appends at index count, and ToListHighToLow reads every entry back and orders them by score,
 * highest first.
 */
using UnityEngine;
using System.Collections.Generic;

public class LidBoardCtrl : MonoBehaviour
{
    public struct Score
    {
        public string playerName;
        public int score;
    }

    public void AddScore(string playerName, int score)
    {
        int count = PlayerPrefs.GetInt("LbCount");

        PlayerPrefs.SetString("LbName" + count.ToString(), playerName);
        PlayerPrefs.SetInt("LbScore" + count.ToString(), score);
        PlayerPrefs.SetInt("LbCount", count + 1);
    }

    public List<Score> ToListHighToLow()
    {
        List<Score> scoreList = new List<Score>();

        for (int i = 0; i < PlayerPrefs.GetInt("LbCount"); i++)
        {
            Score entry = new Score();
            entry.playerName = PlayerPrefs.GetString("LbName" + i.ToString());
            entry.score = PlayerPrefs.GetInt("LbScore" + i.ToString());
            scoreList.Add(entry);
        }

        // List.Sort is not stable, so equal scores may come back in any order.
        scoreList.Sort((a, b) => b.score.CompareTo(a.score));

        return scoreList;
    }
}

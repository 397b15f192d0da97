/*
 * Keeps up to ten scores, highest first, saved as JSON in PlayerPrefs under "highscores". Start
 * loads the list and writes each entry's name and score into the matching child of
 * leaderboardEntries. GameManager calls IsHighscore to decide whether to show name entry and
 * AddHighscore to insert, re-sort, trim and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class HighscoreManager : MonoBehaviour
{
    /// <summary>
    /// JsonUtility can't serialize a bare list, so the entries are wrapped in this object.
    /// </summary>
    [Serializable]
    private class HighscoreList
    {
        public List<Highscore> entries;

        public HighscoreList(List<Highscore> entries)
        {
            this.entries = entries;
        }
    }

    public Transform leaderboardEntries;

    private List<Highscore> highscores = new List<Highscore>();

    void Start()
    {
        LoadHighscores();
    }

    public void AddHighscore(string name, int score)
    {
        Highscore newHighscore = new Highscore { name = name, score = score };
        highscores.Add(newHighscore);

        // Sorts in descending order by score.
        highscores.Sort((x, y) => y.score.CompareTo(x.score));

        // Only one entry is added per call, so removing the last one brings the list back to ten.
        if (highscores.Count > 10)
        {
            highscores.RemoveAt(highscores.Count - 1);
        }

        SaveHighscores();
    }

    public bool IsHighscore(int score)
    {
        // A score qualifies while fewer than ten are stored or when it beats the lowest; a tie
        // with the tenth does not.
        return (highscores.Count < 10 || score > highscores.Last().score);
    }

    void SaveHighscores()
    {
        HighscoreList list = new HighscoreList(highscores);
        string json = JsonUtility.ToJson(list);
        PlayerPrefs.SetString("highscores", json);
        PlayerPrefs.Save();
    }

    void LoadHighscores()
    {
        string json = PlayerPrefs.GetString("highscores", "");
        if (!string.IsNullOrEmpty(json))
        {
            HighscoreList loadedList = JsonUtility.FromJson<HighscoreList>(json);
            highscores = loadedList.entries;
        }
        for (int i = 0; i < highscores.Count; i++)
        {
            // leaderboardEntries needs at least as many children as there are entries, each with
            // "Name" and "Score" text children.
            Transform singleEntry = leaderboardEntries.GetChild(i);
            TextMeshProUGUI positionText = singleEntry.Find("Name").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI scoreText = singleEntry.Find("Score").GetComponent<TextMeshProUGUI>();
            Highscore entry = highscores[i];
            positionText.text = entry.name;
            scoreText.text = entry.score.ToString();
        }
    }
}

[Serializable]
public class Highscore
{
    public string name;
    public int score;
}

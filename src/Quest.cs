using UnityEngine;

[System.Serializable]
public class Quest
{
    public string questName;
    public int questValue;
    public int progress;
    public int maximum;
    public string questText;
    public Texture2D questImage;
    public bool isCompleted;
    public string goalTag; // Tag of the objects that count towards this quest

    /// <summary>
    /// Progress at or above maximum counts as complete, so overshooting still completes the quest.
    /// </summary>
    public bool CheckCompletion()
    {
        return progress >= maximum;
    }
}

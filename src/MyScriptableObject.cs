/*
 * Editor-created quest data asset; QuestUser reads its name, value and image.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Quest", menuName = "ScriptableObjects/Quests", order = 1)]
public class MyScriptableObject : ScriptableObject
{
    public string questName;
    public int questValue;
    public int maximum;
    public string questText;
    public bool isCompleted;
    public Texture2D questImage;
}

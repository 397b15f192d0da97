/*
 * Counts collisions with objects tagged with the current quest's goal tag, adding one progress
 * point to QuestManager for each distinct object.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestCollision : MonoBehaviour
{
    public QuestManager questManager;
    private HashSet<GameObject> countedObjects;

    private void Start()
    {
        if (questManager == null)
        {
            // Falls back to the scene's QuestManager when none is assigned in the Inspector.
            questManager = FindObjectOfType<QuestManager>();
        }
        countedObjects = new HashSet<GameObject>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (questManager == null || questManager.GetCurrentQuest() == null)
            return;

        Quest currentQuest = questManager.GetCurrentQuest();

        // The set never clears, so an object counted once is never counted again, even for later
        // quests.
        if (collision.gameObject.CompareTag(currentQuest.goalTag) && !countedObjects.Contains(collision.gameObject))
        {
            countedObjects.Add(collision.gameObject);

            // Update the progress with 1. Adjust this if progress should be updated with a different value.
            questManager.UpdateQuestProgress(1);
        }
    }
}

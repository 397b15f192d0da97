using System.Collections;
using System.Collections.Generic;
using UnityEngine.Animations;
using UnityEngine;
using UnityEngine.UI; // Add this to use UI elements
using TMPro; // Add this to use TextMeshPro UI elements



/// <summary>
/// Runs quests in list order. The first entry not flagged isCompleted becomes the current quest.
/// </summary>
public class QuestManager : MonoBehaviour
{
    public List<Quest> quests; // The list of your quests
    private Quest currentQuest; //Current Quest
    public TextMeshProUGUI questAdviceText; // Assign this in the Inspector
    public TextMeshProUGUI questProgressText; // Assign this in the Inspector
    public Image mask;
    public Image questImageUI;
    public GameObject questObject;
    public float initialQuestDelay = 5f; // Delay in seconds before starting the quest
    public Animator questCompletionAnimator;
    public AudioSource victorysound;

    void Start()
    {
        questObject.gameObject.SetActive(false);
        StartCoroutine(StartFirstQuestAfterDelay(initialQuestDelay));
    }

    /// <summary>
    /// The quest panel stays hidden and GetCurrentQuest returns null until the delay has passed.
    /// </summary>
    IEnumerator StartFirstQuestAfterDelay(float delay)
    {
       
        yield return new WaitForSeconds(delay);
        questObject.gameObject.SetActive(true);
        LoadNextQuest(); // Load the first quest after the delay
    }
    public void LoadNextQuest()
    {
        // Completion flags stay on the list entries, so this resumes at the first unfinished
        // quest.
        foreach (Quest quest in quests)
        {
            if (!quest.isCompleted)
            {
                currentQuest = quest;
                Debug.Log("New Quest: " + currentQuest.questName);
                UpdateQuestUI();
                return; // Exit once we've found and loaded the next uncompleted quest
            }
        }
        // If no uncompleted quests remain
        Debug.Log("All quests completed");
        // When none are left, there is no current quest, the panel is hidden and the completion
        // animation and victory sound start.
        currentQuest = null;
        questObject.gameObject.SetActive(false);
        questCompletionAnimator.SetTrigger("StartAnimation");
        victorysound.Play();
    }
    public void CompleteCurrentQuest()
    {
        if (currentQuest == null)
        {
            Debug.Log("No current quest to complete");
            return;
        }
        currentQuest.isCompleted = true;
        Debug.Log("Completed Quest: " + currentQuest.questName);
        LoadNextQuest();
    }
    public void UpdateQuestProgress(int progress)
    {
        if (currentQuest == null)
        {
            Debug.Log("No current quest to update");
            return;
        }

        currentQuest.progress += progress;

        if (currentQuest.CheckCompletion())
        {
            // This already loads and shows the next quest. If none is left, there is no current
            // quest and the refresh below does nothing.
            CompleteCurrentQuest(); // Complete the current quest
            UpdateQuestUI(); // Update the UI to reflect quest completion
        }
        else
        {
            UpdateQuestUI(); // Update the UI with the current progress
        }

    }
    void UpdateQuestUI()
    {
        if (currentQuest != null)
        {
            questAdviceText.text = currentQuest.questText;
            questProgressText.text = currentQuest.progress.ToString() + "/" + currentQuest.maximum.ToString();
            UpdateFill();
            if (currentQuest.questImage != null)
            {
                // A new sprite covering the whole texture, pivot at the centre, is built on every
                // UI refresh.
                questImageUI.sprite = Sprite.Create(currentQuest.questImage, new Rect(0.0f, 0.0f, currentQuest.questImage.width, currentQuest.questImage.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
    void Update()
    {
        // Keeps the fill bar in step with progress every frame.
        UpdateFill();

    }
    void UpdateFill()
    {
        if (currentQuest != null)
        {
            // Float division, so 3 of 4 gives 0.75 rather than the integer 0.
            mask.fillAmount = (float)currentQuest.progress / currentQuest.maximum;
        }
    }

    public Quest GetCurrentQuest()
    {
        return currentQuest;
    }


}

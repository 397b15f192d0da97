using UnityEngine;


    /// <summary>
    /// Logs the assigned quest asset and shows its image on a renderer.
    /// </summary>
    public class QuestUser : MonoBehaviour
    {
        public MyScriptableObject quest; // Assign this in the Inspector
        public Renderer targetRenderer; // Assign the object's renderer in the Inspector

        void Start()
        {
            if (quest != null)
            {
                Debug.Log("Object Name: " + quest.questName);
                Debug.Log("Object Value: " + quest.questValue.ToString());

                // Renderer.material makes a per-renderer copy, so other objects that share the
                // material keep their texture.
                if (quest.questImage != null && targetRenderer != null)
                {
                    // Assign the texture to the material's texture slot
                    targetRenderer.material.mainTexture = quest.questImage;
                }
            }
            else
            {
                Debug.LogWarning("No ScriptableObject assigned!");
            }
        }
    }

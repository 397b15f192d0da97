using System.Collections;
using UnityEngine;

/// <summary>
/// Blends the skybox material between day (blend 0) and night (blend 1).
/// </summary>
public class SkyboxController : MonoBehaviour
{
    public float duration = 3f;
    [HideInInspector] public bool isTransitioning;

    /// <summary>
    /// Blends from the end the sky is at to the other over duration seconds, a step each frame.
    /// </summary>
    public IEnumerator TransitionSkybox()
    {
        isTransitioning = true;
        Material sky = RenderSettings.skybox;
        float from = sky.GetFloat("_Blend");
        float to = from < 0.5f ? 1f : 0f;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            sky.SetFloat("_Blend", Mathf.Lerp(from, to, t / duration));
            yield return null;
        }
        sky.SetFloat("_Blend", to);
        isTransitioning = false;
    }
}

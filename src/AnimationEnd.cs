/*
 * Runs as an animation event when the intro transition ends and hands control to gameplay. It
 * shows the HUD canvas, starts the GameManager countdown, stops the player animator, plays the
 * particles and enables driving.
 */
using UnityEngine;

public class AnimationEnd : MonoBehaviour
{
    public Animator playerAnimator;
    public GameManager gameManager;
    public GameObject mainCanvas;
    public ParticleSystem particleSystem;
    public CarController carController;

    public void EndTransition()
    {
        if (playerAnimator != null)
        {
            mainCanvas.SetActive(true);
            gameManager.StartTimer();
            playerAnimator.enabled = false;
            particleSystem.Play();
            carController.enabled = true;
            UnityEngine.Debug.Log("Player animator disabled via EndTransition event");
        }
        else
        {
            UnityEngine.Debug.LogError("Player animator reference is not set.");
        }
    }
}

/*
 * Handles the main menu buttons. PlayGame triggers the garage camera and car leave animations,
 * raises the virtual camera's priority, hides the menu, plays the engine start sound, re-enables
 * Escape and turns on the audio source. QuitGame exits the application.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public Animator garage;
    public Animator player;
    public CinemachineVirtualCamera virtualCamera;
    public GameObject mainMenu;
    public AudioSource EnigneStart;
    public GameManager GameManager;
    public AudioSource audioSource;

    public void PlayGame()
    {
        garage.SetTrigger("Camera_garage_Leave");
        player.SetTrigger("Garage_Leave");
        StartCoroutine(ActivateVirtualCameraWithDelay(0.0f));
        HideMainMenu();
        EnigneStart.Play();
        // GameOver sets this back to true.
        GameManager.blockEsc = false;
        audioSource.enabled = true;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private IEnumerator ActivateVirtualCameraWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ActivateVirtualCamera();
    }

    private void ActivateVirtualCamera()
    {
        if (virtualCamera != null)
        {
            // Cinemachine makes the highest-priority virtual camera live, so raising it to 10
            // hands the view to this camera.
            virtualCamera.Priority = 10;
            UnityEngine.Debug.Log("Virtual camera activated");
        }
        else
        {
            UnityEngine.Debug.LogError("Virtual camera reference is not set.");
        }
    }

    private void HideMainMenu()
    {
        if (mainMenu != null)
        {
            mainMenu.gameObject.SetActive(false); // Disable the main menu GameObject
        }
        else
        {
            UnityEngine.Debug.LogError("Main menu canvas reference is not set.");
        }
    }
}

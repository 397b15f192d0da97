/*
 * Runs a round: counts down a time limit, scores points as the furthest whole metres driven along
 * z, and shows the distance to the next checkpoint. Each road trigger the car enters lowers
 * sectionsLeft. At two left the spawner prepares the next stage; at zero the stage effects apply,
 * the timer restarts and the checkpoint target moves on. GameOver stops the car and shows the
 * score, then after two seconds pauses time and mutes the engine.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Diagnostics;

public class GameManager : MonoBehaviour
{

    public float timeLimit = 140.0f;
    /// <summary>
    /// Keeping this at 3 or more means the countdown always passes 2, where the next stage is
    /// prepared, before it reaches 0.
    /// </summary>
    [Min(3)] public int sectionsNeeded = 10;

    public Transform gameModel;
    public Canvas mainCanvas;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI coinTextInGame;
    public TextMeshProUGUI distanceToCheckpointText;
    public TextMeshProUGUI coinTextMenu;

    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI endscoreText;
    public GameObject gameOverScreen;
    public GameObject highscorePanel;
    public TMP_InputField nameInputField;
    public Button confirmButton;
    public AudioSource gameover;
    public bool blockEsc;
    public AudioMixer AudioMixer;

    private int points;
    private float startingPoint;
    private float dz;
    /// <summary>
    /// Public so CarController can add time bonuses.
    /// </summary>
    [HideInInspector] public float timer;
    [HideInInspector] public int coins;
    private int sectionsLeft;
    private bool timerRunning;
    private float target;
    private CarController carController;
    [HideInInspector] public RoadSpawner roadSpawner;
    private HighscoreManager highscores;
    private SkyboxController skybox;

    void Start()
    {
        carController = gameModel.GetComponent<CarController>();
        roadSpawner = GetComponent<RoadSpawner>();
        highscores = GetComponent<HighscoreManager>();
        skybox = GetComponent<SkyboxController>();
        confirmButton.onClick.AddListener(OnConfirmButtonClick);

        sectionsLeft = sectionsNeeded;
        // Restores the coin total that CarController saves under "Coins".
        coins = PlayerPrefs.GetInt("Coins", 0);
        startingPoint = dz = gameModel.transform.position.z;
        // For example, a start z of 0 with 10 sections of length L puts the checkpoint at z = 10L.
        target = startingPoint + (sectionsNeeded * RoadSpawner.SectionLength);

        // The timer is still 0 here, so this shows 00:00 until StartTimer runs.
        UpdateTimerText();
    }

    void Update()
    {
        if (timerRunning)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                // TimerEnded clears timerRunning, so the game-over coroutine starts only once.
                TimerEnded();
            }
            else
            {
                UpdateTimerText();
            }
        }

        dz = gameModel.transform.position.z - startingPoint;
        // Points only ever rise: dz 12.7 gives 12, and reversing never lowers the score.
        if (dz > points)
        {
            points = Mathf.FloorToInt(dz);
        }

        scoreText.text = "Punkte: " + points.ToString();
        coinTextInGame.text = coins.ToString();
        coinTextMenu.text = coins.ToString();
        // Rounded metres left to the target; the value goes negative once the car passes it.
        distanceToCheckpointText.text = ((int)Math.Round(target - gameModel.transform.position.z)).ToString() + "m";
    }

    void UpdateTimerText()
    {
        TimeSpan ts = TimeSpan.FromSeconds(timer);
        // The colon must be escaped in a TimeSpan custom format; 140 s shows as 02:20.
        timerText.text = ts.ToString(@"mm\:ss");
    }

    void TimerEnded()
    {
        timerRunning = false;
        StartCoroutine(GameOver("Zeit abgelaufen."));
    }

    public void StartTimer()
    {
        // Resets to timeLimit, which is 10 s lower after each completed Spring stage.
        timer = timeLimit;
        timerRunning = true;
    }

    public void RoadTriggerEntered()
    {
        // The decrement comes first, so the trigger that brings the count to 2 prepares the stage
        // and the one that brings it to 0 completes it.
        if (--sectionsLeft == 2)
        {
            roadSpawner.PrepareNextStage();
        }
        else if (sectionsLeft == 0)
        {
            // Winter stages toggle every light on the car and start a skybox transition unless one
            // is already running.
            if (roadSpawner.stage == RoadSpawner.Stage.Winter1 || roadSpawner.stage == RoadSpawner.Stage.Winter2)
            {
                Light[] lights = gameModel.GetComponentsInChildren<Light>();
                foreach(Light l in lights)
                {
                    l.enabled = !l.enabled;
                }
                if (!skybox.isTransitioning)
                {
                    StartCoroutine(skybox.TransitionSkybox());
                }
            }
            else
            {
                float forwardStiffness;
                float sideWaysStiffness;
                if (roadSpawner.stage == RoadSpawner.Stage.Spring)
                {
                    // Spring sets the grip for the stage that follows and shortens later time
                    // limits by 10 s.
                    forwardStiffness = 1.6f;
                    sideWaysStiffness = 2.0f;
                    timeLimit -= 10;
                }
                else
                {
                    forwardStiffness = 1.4f;
                    sideWaysStiffness = 1.2f;
                }

                foreach (WheelController w in carController.wheels)
                {
                    // WheelFrictionCurve is a struct, so it is copied, changed and assigned back.
                    WheelFrictionCurve forwardFriction = w.WheelCollider.forwardFriction;
                    forwardFriction.stiffness = forwardStiffness;
                    w.WheelCollider.forwardFriction = forwardFriction;

                    WheelFrictionCurve sidewaysFriction = w.WheelCollider.sidewaysFriction;
                    // Only the powered wheels get the new sideways stiffness; the others keep
                    // theirs.
                    if (w.canPower)
                    {
                        sidewaysFriction.stiffness = sideWaysStiffness;
                    }
                    w.WheelCollider.sidewaysFriction = sidewaysFriction;
                }
            }
            StartTimer();
            sectionsLeft = sectionsNeeded;
            // The new target counts from the car's current z, with 15 extra except in Winter1.
            target = gameModel.transform.position.z + sectionsNeeded * RoadSpawner.SectionLength;
            if (roadSpawner.stage != RoadSpawner.Stage.Winter1)
            {
                target += 15;
            }
        }

        // Every trigger spawns a new section and removes one.
        roadSpawner.SpawnSection();
        roadSpawner.RemoveSection();
    }

    public IEnumerator GameOver(string description)
    {
        // The car and HUD stop at once, before the delay.
        carController.enabled = false;
        mainCanvas.enabled = false;

        descriptionText.text = description;
        endscoreText.text = points.ToString() + " Punkte";

        if (highscores.IsHighscore(points))
        {
            highscorePanel.SetActive(true);
        }

        // WaitForSeconds uses scaled time, so this wait has to finish before timeScale is set to 0
        // below.
        yield return new WaitForSeconds(2f);

        gameOverScreen.gameObject.SetActive(true);
        blockEsc = true;
        Time.timeScale = 0f;
        // -80 dB on the mixer's EngineVolume mutes the engine.
        AudioMixer.SetFloat("EngineVolume", -80f);
        gameover.Play();
    }

    void OnConfirmButtonClick()
    {
        string userName = nameInputField.text;
        // An empty name is rejected and the panel stays open.
        if (!string.IsNullOrEmpty(userName))
        {
            highscores.AddHighscore(userName, points);
            highscorePanel.SetActive(false);
        }
        else
        {
            UnityEngine.Debug.Log("Bitte einen Namen eingeben.");
        }
    }
}

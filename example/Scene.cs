/*
 * Assembles the game's world in code and wires the scripts' fields to one another. It builds the
 * UI panels first, then the car, the game manager with its road sections, the menu controls, the
 * quest objects, and last a camera that follows the car. The constructor's order matters, since
 * each step reads objects built by earlier ones: the car takes the fuel images from the UI, the
 * manager takes the car controller and leaderboard rows, the menu takes the car's animator and the
 * manager, and the quests hang off the HUD and the car. References that point backward are filled
 * in later, such as the manager on the car's AnimationEnd. Every sound made here is also kept in a
 * list so a status line can show which are playing.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene holds, with the scripts wired as the Inspector would wire
/// them. There is no art: placeholder materials and blank textures.
/// </summary>
public class Scene
{
    /// <summary>
    /// What a section may hold, each at 30 units times its place in this list from the section's
    /// start.
    /// </summary>
    private static readonly string[] Pickups = { "Coin", "Cone", "Barrel", "TimeBonus", "Fuel", "Snowman" };
    /// <summary>
    /// Pickups named here get solid colliders. Every other pickup, and the SpawnTrigger, gets a
    /// trigger collider (see Section).
    /// </summary>
    private static readonly string[] Solid = { "Cone", "Barrel", "Snowman" };

    public GameObject car, hud, menu, gameOverScreen, highscorePanel, questPanel;
    public Rigidbody body;
    public CarController carController;
    public Animator carAnimator, garageAnimator, questCompletion;
    public ParticleSystem exhaust;
    public Light[] headlights;
    public GameManager gameManager;
    public RoadSpawner roadSpawner;
    public GameObject[] sectionPrefabs;
    public Transform leaderboard;
    public MainMenu mainMenu;
    public ChangeMaterial changeMaterial;
    public CinemachineVirtualCamera virtualCamera;
    public QuestManager questManager;
    public Renderer board;
    public Transform cameraTransform;
    public TextMeshProUGUI timerText, scoreText, coinText, checkpointText, menuCoinText, questText, questProgress, descriptionText, endscoreText;
    public Image fuelGauge, tankColor;
    public Canvas hudCanvas;
    public TMP_InputField nameField;
    public Button confirmButton;
    public AudioMixer mixer = new AudioMixer { name = "Mixer" };
    /// <summary>
    /// Filled by Sound, so it holds every AudioSource this class builds, in creation order.
    /// </summary>
    public List<AudioSource> sounds = new List<AudioSource>();

    public Scene()
    {
        BuildUi();
        BuildCar();
        BuildManager();
        BuildMenu();
        BuildQuests();
        // Made last because its CameraFollow targets the car built in BuildCar.
        cameraTransform = Node("Camera", null, new Vector3(0, 3.8f, -10)).transform;
        cameraTransform.gameObject.AddComponent<CameraFollow>().target = car.transform;
    }

    private void BuildUi()
    {
        hud = Node("HUD", null, Vector3.zero);
        // Kept apart from the hud object, so a caller can tell an active HUD whose canvas is
        // turned off from one that is shown.
        hudCanvas = hud.AddComponent<Canvas>();
        // Only the menu starts visible. The HUD, the game over screen and the highscore panel all
        // begin inactive.
        hud.SetActive(false);
        timerText = Add<TextMeshProUGUI>("Timer", hud);
        scoreText = Add<TextMeshProUGUI>("Score", hud);
        coinText = Add<TextMeshProUGUI>("Coins", hud);
        checkpointText = Add<TextMeshProUGUI>("Checkpoint", hud);
        fuelGauge = Add<Image>("FuelMask", hud);
        tankColor = Add<Image>("TankColor", hud);

        gameOverScreen = Node("GameOverScreen", null, Vector3.zero);
        gameOverScreen.SetActive(false);
        descriptionText = Add<TextMeshProUGUI>("Description", gameOverScreen);
        endscoreText = Add<TextMeshProUGUI>("EndScore", gameOverScreen);

        menu = Node("Menu", null, Vector3.zero);
        menuCoinText = Add<TextMeshProUGUI>("Coins", menu);
        leaderboard = Node("Leaderboard", menu, Vector3.zero).transform;
        // Makes ten rows, Entry0 to Entry9, each with children named exactly "Name" and "Score".
        // Anything that looks rows up by child name depends on those names.
        for (int i = 0; i < 10; i++)
        {
            GameObject row = Node("Entry" + i, leaderboard.gameObject, Vector3.zero);
            Add<TextMeshProUGUI>("Name", row);
            Add<TextMeshProUGUI>("Score", row);
        }

        highscorePanel = Node("HighscorePanel", null, Vector3.zero);
        highscorePanel.SetActive(false);
        nameField = Add<TMP_InputField>("NameField", highscorePanel);
        confirmButton = Add<Button>("Confirm", highscorePanel);
    }

    private void BuildCar()
    {
        // Tagged Player and placed 0.75 above the origin.
        car = Node("Car", null, new Vector3(0, 0.75f, 0), "Player");
        body = car.AddComponent<Rigidbody>();
        body.mass = 1200;
        body.drag = 0.05f;
        body.angularDrag = 3;
        car.AddComponent<Collider>().size = new Vector3(2, 1.5f, 4);
        // Slot 0 holds the paint the status line reads; slot 1 holds the glass.
        car.AddComponent<Renderer>().materials = new[] { Paint("Red"), Paint("Glass") };
        carAnimator = car.AddComponent<Animator>();
        car.AddComponent<CarBoost>();
        car.AddComponent<QuestCollision>();

        carController = car.AddComponent<CarController>();
        // Starts disabled, so the engine gives it neither Start nor updates until some script
        // enables it. AnimationEnd gets a reference to it below.
        carController.enabled = false;
        // Three keys: 250 at 800, rising to 400 at 4500, then falling to 300 at 7500.
        carController.engineTorqueCurve = new AnimationCurve(new Keyframe(800, 250), new Keyframe(4500, 400), new Keyframe(7500, 300));
        // The centre-of-mass marker is a child 0.3 below the car's origin.
        carController.COM = Node("COM", car, new Vector3(0, -0.3f, 0)).transform;
        carController.fuelmask = fuelGauge;
        carController.TankColor = tankColor;
        carController.tankwarning = Sound("TankWarning");
        carController.gameover = Sound("GameOver");
        // Makes four wheels at x ±0.8 and z ±1.3, in the order front-left, rear-left, front-right,
        // rear-right. The two with positive z steer and the two with negative z are driven; no
        // wheel does both.
        foreach (float x in new[] { -0.8f, 0.8f })
        {
            foreach (float z in new[] { 1.3f, -1.3f })
            {
                WheelCollider wheel = Add<WheelCollider>(z > 0 ? "FrontWheel" : "RearWheel", car, new Vector3(x, -0.4f, z));
                wheel.radius = 0.4f;
                WheelController controller = wheel.gameObject.AddComponent<WheelController>();
                controller.canPower = z < 0;
                controller.canSteer = z > 0;
            }
        }
        // Both headlights start switched off.
        headlights = new[] { Add<Light>("HeadlightLeft", car, new Vector3(-0.6f, 0, 2)), Add<Light>("HeadlightRight", car, new Vector3(0.6f, 0, 2)) };
        foreach (Light light in headlights)
        {
            light.enabled = false;
        }
        exhaust = Add<ParticleSystem>("Exhaust", car, new Vector3(0, -0.3f, -2));

        // Its gameManager field stays unset here, because the manager does not exist until
        // BuildManager, which fills it in.
        AnimationEnd animationEnd = car.AddComponent<AnimationEnd>();
        animationEnd.playerAnimator = carAnimator;
        animationEnd.mainCanvas = hud;
        animationEnd.particleSystem = exhaust;
        animationEnd.carController = carController;
    }

    private void BuildManager()
    {
        GameObject manager = Node("GameManager", null, Vector3.zero);
        gameManager = manager.AddComponent<GameManager>();
        roadSpawner = manager.AddComponent<RoadSpawner>();
        // The order must match RoadSpawner.Stage, since the spawner indexes this array with
        // (int)stage: Summer 0, Winter1 1, Winter2 2, Spring 3. Snowmen appear only in the two
        // winter sections.
        sectionPrefabs = new[]
        {
            Section("Summer", "Coin", "Cone", "Barrel", "TimeBonus", "Fuel"),
            Section("Winter1", "Coin", "Fuel", "Snowman"),
            Section("Winter2", "Coin", "Cone", "Snowman"),
            Section("Spring", "Coin", "Barrel", "TimeBonus"),
        };
        roadSpawner.sectionPrefabs = sectionPrefabs;
        // The highscore manager writes to the same ten rows the menu shows.
        manager.AddComponent<HighscoreManager>().leaderboardEntries = leaderboard;
        manager.AddComponent<SkyboxController>();
        // The skybox is a plain material named Sky, which SkyboxController blends through its
        // _Blend float.
        RenderSettings.skybox = Paint("Sky");

        carController.gameManager = gameManager;
        car.GetComponent<AnimationEnd>().gameManager = gameManager;
        gameManager.gameModel = car.transform;
        gameManager.mainCanvas = hudCanvas;
        gameManager.timerText = timerText;
        gameManager.scoreText = scoreText;
        gameManager.coinTextInGame = coinText;
        gameManager.distanceToCheckpointText = checkpointText;
        gameManager.coinTextMenu = menuCoinText;
        gameManager.descriptionText = descriptionText;
        gameManager.endscoreText = endscoreText;
        gameManager.gameOverScreen = gameOverScreen;
        gameManager.highscorePanel = highscorePanel;
        gameManager.nameInputField = nameField;
        gameManager.confirmButton = confirmButton;
        // The manager and the car controller share one GameOver AudioSource.
        gameManager.gameover = carController.gameover;
        gameManager.blockEsc = true;
        gameManager.AudioMixer = mixer;
    }

    private void BuildMenu()
    {
        // The garage animator and the virtual camera sit behind the car's start, at z -5 and -8.
        garageAnimator = Add<Animator>("Garage", null, new Vector3(0, 0, -5));
        virtualCamera = Add<CinemachineVirtualCamera>("VirtualCamera", null, new Vector3(0, 3, -8));

        GameObject controls = Node("MenuControls", null, Vector3.zero);
        mainMenu = controls.AddComponent<MainMenu>();
        mainMenu.garage = garageAnimator;
        mainMenu.player = carAnimator;
        mainMenu.virtualCamera = virtualCamera;
        mainMenu.mainMenu = menu;
        mainMenu.EnigneStart = Sound("EngineStart");
        mainMenu.GameManager = gameManager;
        // Plays on awake, so it is heard once it is enabled.
        mainMenu.audioSource = Sound("Engine");
        mainMenu.audioSource.Play();
        mainMenu.audioSource.enabled = false;

        changeMaterial = controls.AddComponent<ChangeMaterial>();
        // Three paints, with index 0 on Red. That matches the name of the car's starting paint,
        // though the two are separate Material objects.
        changeMaterial.materials = new[] { Paint("Red"), Paint("Blue"), Paint("Green") };
        changeMaterial.Player = car;
        changeMaterial.materialIndex = 0;
    }

    private void BuildQuests()
    {
        // A child of the HUD, so it is hidden in the hierarchy whenever the HUD is.
        questPanel = Node("QuestPanel", hud, Vector3.zero);
        GameObject questObject = Node("QuestManager", null, Vector3.zero);
        questManager = questObject.AddComponent<QuestManager>();
        // The goal tags Cone and Barrel match the tags Section gives those pickups, and each quest
        // needs two hits.
        questManager.quests = new List<Quest>
        {
            new Quest { questName = "Cones", questText = "Hit 2 cones", maximum = 2, goalTag = "Cone", questImage = new Texture2D(64, 64) },
            new Quest { questName = "Barrels", questText = "Hit 2 barrels", maximum = 2, goalTag = "Barrel", questImage = new Texture2D(64, 64) },
        };
        questManager.questObject = questPanel;
        // The chained assignments hand each text object both to the quest manager and to this
        // class, so the quest line can be read back from the Scene.
        questManager.questAdviceText = questText = Add<TextMeshProUGUI>("QuestText", questPanel);
        questManager.questProgressText = questProgress = Add<TextMeshProUGUI>("QuestProgress", questPanel);
        questManager.mask = Add<Image>("QuestMask", questPanel);
        questManager.questImageUI = Add<Image>("QuestImage", questPanel);
        questManager.questCompletionAnimator = questCompletion = Add<Animator>("QuestComplete", hud);
        questManager.victorysound = Sound("Victory");
        // The car's QuestCollision gets the manager only now, since no QuestManager existed when
        // BuildCar added it.
        car.GetComponent<QuestCollision>().questManager = questManager;

        // A separate quest asset, Cones with value 2, goes to the QuestUser on a board 20 ahead
        // and 6 to the side of the start. The board also gets its own renderer and material.
        MyScriptableObject asset = ScriptableObject.CreateInstance<MyScriptableObject>();
        asset.name = asset.questName = "Cones";
        asset.questValue = 2;
        asset.questImage = new Texture2D(64, 64);
        board = Add<Renderer>("QuestBoard", null, new Vector3(6, 2, 20));
        board.materials = new[] { Paint("Board") };
        QuestUser user = board.gameObject.AddComponent<QuestUser>();
        user.quest = asset;
        user.targetRenderer = board;
    }

    /// <summary>
    /// An inactive prefab 200 long on the road at x 0: the pickups named, and a SpawnTrigger at
    /// its end.
    /// </summary>
    private static GameObject Section(string stage, params string[] pickups)
    {
        // Inactive, so the template itself gets no Start or updates and is missed by tag searches;
        // only the copies RoadSpawner places take part.
        GameObject section = Node("Section" + stage, null, Vector3.zero);
        section.SetActive(false);
        foreach (string pickup in pickups.Append("SpawnTrigger"))
        {
            // Each pickup sits at a distance set by its place in Pickups, not by its place in the
            // call, so Winter1's Coin, Fuel and Snowman land at z 30, 150 and 180. A name missing
            // from Pickups gives IndexOf -1 and z 0, and the SpawnTrigger always sits at the far
            // end, z 200.
            float z = pickup == "SpawnTrigger" ? 200 : 30 * (System.Array.IndexOf(Pickups, pickup) + 1);
            // The pickup's name doubles as its tag, so scripts can tell pickups apart with
            // CompareTag.
            Collider collider = Add<Collider>(pickup, section, new Vector3(0, 0, z), pickup);
            collider.size = new Vector3(4, 4, 2);
            collider.isTrigger = !Solid.Contains(pickup);
        }
        // Find searches direct children only, which is where the loop above put the Snowman.
        Transform snowman = section.transform.Find("Snowman");
        if (snowman != null)
        {
            snowman.gameObject.AddComponent<SnowmanCollision>();
            // Three stacked Rigidbody parts at local heights 0.5, 1.5 and 2.5.
            for (int i = 0; i < 3; i++)
            {
                Add<Rigidbody>("SnowmanPart" + i, snowman.gameObject, new Vector3(0, 0.5f + i, 0));
            }
        }
        return section;
    }

    private AudioSource Sound(string name)
    {
        // Sounds have no parent and sit at the origin.
        AudioSource sound = Add<AudioSource>(name, null, Vector3.zero);
        sounds.Add(sound);
        return sound;
    }

    private static Material Paint(string name) => new Material { name = name };

    private static GameObject Node(string name, GameObject parent, Vector3 position, string tag = "Untagged")
    {
        GameObject node = new GameObject(name) { tag = tag };
        // The position is set as a local one before parenting, and SetParent in this engine keeps
        // local values. A child's position is therefore relative to its parent: COM stays 0.3
        // below the car wherever the car is.
        node.transform.localPosition = position;
        // A null parent leaves the node at the root.
        node.transform.SetParent(parent?.transform);
        return node;
    }

    private static T Add<T>(string name, GameObject parent, Vector3 position = default, string tag = "Untagged") where T : Component, new()
    {
        return Node(name, parent, position, tag).AddComponent<T>();
    }
}

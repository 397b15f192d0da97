/*
 * Plays each player-facing job on the scene from SceneTest and checks what the player would see or
 * hear. Run takes the command text the program takes ("play", "hold Up=1 500", "press R", "name
 * Ann"). Engine.Frame, Frames, Until and DriveTo move the world on between checks. Results come
 * from UI text, animator trigger lists, sound and particle flags, PlayerPrefs, and private
 * controller fields read through Field. Reload rebuilds the scene, which shows that saved data
 * outlives it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job in JOBS.md, run as the example runs it.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void Play_runs_the_garage_exit_and_hands_control_to_the_car()
    {
        // PlayGame sets one trigger each on the garage camera and car animators, hides the menu,
        // unblocks Esc and starts the engine sounds at once, but the virtual camera only reaches
        // priority 10 after the next frame.
        scene.mainMenu.PlayGame();
        Assert.Equal(new[] { "Camera_garage_Leave" }, scene.garageAnimator.triggers);
        Assert.Equal(new[] { "Garage_Leave" }, scene.carAnimator.triggers);
        Assert.False(scene.menu.activeSelf || scene.gameManager.blockEsc);
        Assert.True(scene.mainMenu.EnigneStart.isPlaying && scene.mainMenu.audioSource.isPlaying);
        Assert.Equal(0, scene.virtualCamera.Priority);
        Engine.Frame();
        Assert.Equal(10, scene.virtualCamera.Priority);

        // The HUD, exhaust and controller take over from the car's animator only when the
        // EndTransition message arrives.
        scene.car.SendMessage("EndTransition");
        Assert.True(scene.hud.activeSelf && scene.exhaust.isPlaying && scene.carController.enabled);
        Assert.False(scene.carAnimator.enabled);
        Frames(25);
        Assert.Equal("02:19", scene.timerText.text);
    }

    [Fact]
    public void Quit_ends_the_program()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        // The handler is removed again so that it does not outlive this test.
        Run("quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void The_colour_arrows_cycle_one_slot_and_wrap_at_both_ends()
    {
        // Slot 0 holds the body colour and slot 1 the glass. prev from Red wraps to Green, and
        // next wraps back to Red.
        Run("prev");
        Assert.Equal(new[] { "Green", "Glass" }, scene.car.GetComponent<Renderer>().materials.Select(m => m.name));
        Run("next");
        Assert.Equal(new[] { "Red", "Glass" }, scene.car.GetComponent<Renderer>().materials.Select(m => m.name));
    }

    [Fact]
    public void The_throttle_drives_the_car_through_the_gears()
    {
        Run("play");
        // 500 frames at full throttle should carry the car past z = 200 and into at least second
        // gear.
        Run("hold Up=1 500");
        Assert.True(scene.car.transform.position.z > 200);
        Assert.True(Field<int>(scene.carController, "currentGear") >= 2);
        Run("hold Up=1 Horizontal=1 50");
        Assert.True(scene.car.transform.position.x > 1);
    }

    [Fact]
    public void A_low_tank_turns_the_gauge_red_and_an_empty_one_ends_the_round()
    {
        Run("play");
        // The raised consumption empties the tank quickly. Below a fifth, the gauge turns red and
        // the warning sounds.
        scene.carController.fuelConsumption = 1e-3f;
        Until(() => scene.fuelGauge.fillAmount < 0.2f);
        Assert.Equal(Color.red, scene.tankColor.color);
        Assert.True(scene.carController.tankwarning.isPlaying);
        Until(() => scene.descriptionText.text == "Tank leer.");
        Assert.True(scene.carController.gameover.isPlaying);
    }

    [Fact]
    public void Space_pushes_the_car_forward_then_cools_down()
    {
        Run("play");
        Run("press Space");
        Engine.Frame();
        float boosted = scene.body.velocity.z;
        Assert.True(boosted > 50);
        // A second press inside the cooldown adds nothing, so forward speed only falls.
        Run("press Space");
        Engine.Frame();
        Assert.True(scene.body.velocity.z < boosted);
    }

    [Fact]
    public void R_puts_the_car_at_the_start_of_its_section()
    {
        Run("play");
        // At z = 250 the car is in the section that starts at 200, so R puts it 3 m above that
        // start with no speed.
        DriveTo(250);
        Run("press R");
        Assert.Equal(new Vector3(0, 3, 200), scene.car.transform.position);
        Assert.Equal(Vector3.zero, scene.body.velocity);
    }

    [Fact]
    public void Coins_time_bonuses_and_fuel_are_picked_up_on_the_road()
    {
        Run("play");
        // This low consumption lets the gauge sink below 0.9 by z = 140 without running dry, so a
        // refill before 160 shows as a jump above 0.95.
        scene.carController.fuelConsumption = 2e-5f;
        DriveTo(110);
        float timer = scene.gameManager.timer;
        DriveTo(140);
        Assert.True(scene.gameManager.timer > timer + 9);
        float fuel = scene.fuelGauge.fillAmount;
        DriveTo(160);
        Assert.True(fuel < 0.9f && scene.fuelGauge.fillAmount > 0.95f);
        Assert.Equal(1, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("1", scene.coinText.text);
    }

    [Fact]
    public void The_round_counts_down_scores_distance_and_ends_when_time_is_up()
    {
        Run("play");
        DriveTo(100);
        float z = scene.car.transform.position.z;
        // For example, z = 100.4 gives "Punkte: 100" and a checkpoint of 2000 − 100.4 ≈ "1900m".
        Assert.Equal("Punkte: " + Mathf.FloorToInt(z), scene.scoreText.text);
        Assert.Equal((int)Math.Round(2000 - z) + "m", scene.checkpointText.text);
        Assert.NotEqual("02:20", scene.timerText.text);
        scene.gameManager.timer = 0.01f;
        Engine.Frame();
        Assert.Equal("Zeit abgelaufen.", scene.descriptionText.text);
    }

    [Fact]
    public void Each_spawn_trigger_lays_a_section_ahead_and_removes_the_oldest()
    {
        Run("play");
        // Past 610, the first remaining section starts at 600, and the first coin found lies 30 m
        // into it.
        DriveTo(610);
        Assert.Equal(600, scene.roadSpawner.GetSectionStartPosition());
        Assert.Equal(630, GameObject.FindWithTag("Coin").transform.position.z);
    }

    [Fact]
    public void Game_over_offers_the_name_panel_then_the_end_screen_and_saves_the_name()
    {
        Run("play");
        DriveTo(50);
        // The name panel comes first, with controls and HUD off. The end screen follows 95 to 101
        // frames later, with time stopped and the engine mixer at −80 dB.
        scene.gameManager.timer = 0.01f;
        Engine.Frame();
        Assert.True(scene.highscorePanel.activeSelf);
        Assert.False(scene.carController.enabled || scene.hudCanvas.enabled || scene.gameOverScreen.activeSelf);
        string score = scene.scoreText.text.Split(' ')[1];
        Assert.Equal(score + " Punkte", scene.endscoreText.text);
        Frames(95);
        Assert.False(scene.gameOverScreen.activeSelf);
        Frames(6);
        Assert.True(scene.gameOverScreen.activeSelf && scene.gameManager.blockEsc && scene.carController.gameover.isPlaying);
        Assert.Equal(0, Time.timeScale);
        Assert.True(scene.mixer.GetFloat("EngineVolume", out float volume) && volume == -80);

        // An empty name keeps the panel open and saves nothing. A real name closes it, and the
        // entry survives Reload with the score shown at that moment.
        Run("name ");
        Assert.True(scene.highscorePanel.activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("highscores"));
        score = scene.scoreText.text.Split(' ')[1];
        Run("name Ann");
        Assert.False(scene.highscorePanel.activeSelf);
        Reload();
        Assert.Equal("leaderboard: 1. Ann " + score, Program.Leaderboard(scene));
    }

    [Fact]
    public void Hitting_the_goal_objects_completes_the_quests_in_turn()
    {
        Run("play");
        DriveTo(500);
        Assert.All(scene.questManager.quests, q => Assert.True(q.isCompleted));
        Assert.False(scene.questPanel.activeSelf);
        Assert.Equal(new[] { "StartAnimation" }, scene.questCompletion.triggers);
        Assert.True(scene.questManager.victorysound.isPlaying);
    }

    [Fact]
    public void The_quest_asset_is_logged_and_its_image_shown_on_the_board()
    {
        // The asset's name is logged while the scene loads, so the console is captured only around
        // Reload.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Reload();
        Console.SetOut(console);
        QuestUser user = scene.board.GetComponent<QuestUser>();
        Assert.Contains("Object Name: Cones", log.ToString());
        Assert.Same(user.quest.questImage, scene.board.material.mainTexture);
    }

    [Fact]
    public void A_snowman_stands_until_the_player_hits_it_then_falls()
    {
        // Until the car hits them, the section's parts stay kinematic and still. The car is then
        // set 170 m into the section at 20 m/s.
        GameObject section = UnityEngine.Object.Instantiate(scene.sectionPrefabs[1], new Vector3(0, 0, 1000), Quaternion.identity);
        Rigidbody[] parts = section.GetComponentsInChildren<Rigidbody>();
        Frames(10);
        Assert.All(parts, p => Assert.True(p.isKinematic && p.velocity.y == 0));
        scene.car.transform.position = new Vector3(0, 0.75f, 1170);
        scene.body.velocity = new Vector3(0, 0, 20);
        Frames(40);
        Assert.All(parts, p => Assert.True(!p.isKinematic && p.velocity.y < 0));
    }

    [Fact]
    public void The_camera_follows_the_car_at_a_fixed_offset()
    {
        Run("play");
        Run("hold Up=1 Horizontal=1 100");
        // The camera sits 3.8 m above and 10 m behind the car along world axes, and it does not
        // turn with the car.
        Assert.Equal(scene.car.transform.position + new Vector3(0, 3.8f, -10), scene.cameraTransform.position);
        Assert.Equal(Quaternion.identity, scene.cameraTransform.rotation);
    }
}

/*
 * Checks the rules that the jobs rest on: gear changes and reverse, steering angles, respawn,
 * stage timing and grip, score, leaderboard limits, quest counting and the road's section window.
 * Some tests drive with axes. Others call the managers directly to reach a state without driving
 * there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Theory]
    [InlineData(240)]
    [InlineData(600)]
    public void An_upshift_needs_both_the_gears_end_speed_and_the_rpm(float maxSpeed)
    {
        // Leaving gear 1 needs a speed of at least 15% of maxSpeed (36 for 240, 90 for 600) and at
        // least 6500 rpm. heldByOne records any frame outside gear 1 where only one of these
        // holds.
        scene.carController.maxSpeed = maxSpeed;
        Run("play");
        Engine.SetAxis("Up", 1);
        bool heldByOne = false;
        Until(() =>
        {
            bool fast = Field<float>(scene.carController, "speed") >= maxSpeed * 0.15f;
            bool revving = Field<float>(scene.carController, "engineRPM") >= 6500;
            if (Field<int>(scene.carController, "currentGear") == 1)
            {
                return fast && revving;
            }
            heldByOne |= fast != revving;
            return false;
        });
        Assert.True(heldByOne);
    }

    [Fact]
    public void Braking_at_a_stop_reverses_and_leaving_the_down_axis_returns_to_first_gear()
    {
        Run("play");
        // Holding Down from rest reverses the car, and Up restores forward.
        Run("hold Down=1 100");
        Assert.Equal(-1, Field<int>(scene.carController, "direction"));
        Assert.True(scene.body.velocity.z < -1);
        Run("hold Up=1 100");
        Assert.Equal(1, Field<int>(scene.carController, "direction"));
        Assert.True(scene.body.velocity.z > 0);
    }

    [Fact]
    public void The_inner_front_wheel_steers_more_and_the_limit_narrows_with_speed()
    {
        Run("play");
        Run("hold Horizontal=1 30");
        // At a 40° limit, the inner wheel turns ≈ 46.1° and the outer ≈ 36.8°. Above 130 km/h (z
        // speed × 3.6), the limit is 10°, which gives ≈ 11.5° on the inner wheel.
        Assert.Equal(40 * 1.152992f, FrontWheel(true).steerAngle, 3);
        Assert.Equal(40 * 0.9210696f, FrontWheel(false).steerAngle, 3);
        Run("hold Horizontal=-1 30");
        Assert.Equal(-40 * 1.152992f, FrontWheel(false).steerAngle, 3);
        Engine.SetAxis("Up", 1);
        Until(() => scene.body.velocity.z * 3.6f > 130);
        Run("hold Up=1 Horizontal=1 30");
        Assert.Equal(10 * 1.152992f, FrontWheel(true).steerAngle, 3);
    }

    [Fact]
    public void The_car_respawns_after_3_s_stuck_or_below_minus_30()
    {
        Run("play");
        // Through 145 frames the car stands at y = 0.75. Within 10 more frames it counts as stuck,
        // is reset to y = 3 and has begun to fall.
        Run("hold Vertical=1 145");
        Assert.Equal(0.75f, scene.car.transform.position.y);
        Run("hold Vertical=1 10");
        Assert.InRange(scene.car.transform.position.y, 2.5f, 3);
        // Below y = −30 the reset is immediate, with x returned to 0.
        scene.car.transform.position = new Vector3(5, -31, 100);
        Engine.Frame();
        Assert.Equal(new Vector3(0, 3, 0), scene.car.transform.position);
    }

    [Fact]
    public void Stages_are_prepared_two_sections_ahead_and_winter_toggles_lights_and_one_sky_blend()
    {
        Run("play");
        // By these counts, the next stage is set on the 8th trigger, two before the 10th. The
        // headlights follow two triggers later.
        Triggers(7);
        Assert.Equal(RoadSpawner.Stage.Summer, scene.roadSpawner.stage);
        Triggers(1);
        Assert.Equal(RoadSpawner.Stage.Winter1, scene.roadSpawner.stage);
        Assert.False(scene.headlights.Any(l => l.enabled));
        Triggers(2);
        Assert.True(scene.headlights.All(l => l.enabled));
        Engine.Frame();
        Assert.Equal("2000m", scene.checkpointText.text);
        Assert.InRange(RenderSettings.skybox.GetFloat("_Blend"), 0.001f, 0.1f);
        Frames(100);
        // Leaving winter turns the lights off again, but the single sky blend keeps climbing to 1.
        Triggers(10);
        Assert.False(scene.headlights.Any(l => l.enabled));
        Frames(200);
        Assert.Equal(1, RenderSettings.skybox.GetFloat("_Blend"));
        Assert.Equal("2015m", scene.checkpointText.text);
    }

    [Fact]
    public void Spring_grips_harder_on_powered_wheels_and_cuts_10_s_and_summer_grips_less()
    {
        Run("play");
        Engine.Frame();
        Triggers(30);
        Assert.Equal(RoadSpawner.Stage.Spring, scene.roadSpawner.stage);
        // Spring takes 10 s off the timer once. The summer that follows leaves the timer alone.
        Assert.Equal(130, scene.gameManager.timer);
        AssertGrip(1.6f, 2.0f);
        Triggers(10);
        Assert.Equal(130, scene.gameManager.timer);
        AssertGrip(1.4f, 1.2f);
    }

    [Fact]
    public void The_score_never_drops_when_driving_back()
    {
        Run("play");
        DriveTo(100);
        string score = scene.scoreText.text;
        scene.car.transform.position = new Vector3(0, 0.75f, 50);
        Engine.Frame();
        Assert.Equal(score, scene.scoreText.text);
    }

    [Fact]
    public void The_board_keeps_the_ten_best_sorted_and_a_tie_with_the_lowest_does_not_qualify()
    {
        HighscoreManager board = scene.gameManager.GetComponent<HighscoreManager>();
        // From scores 10 to 110, the board keeps P11 110 down to P2 20. A tie with the lowest
        // score, 20, fails, and 21 qualifies.
        for (int i = 1; i <= 11; i++)
        {
            board.AddHighscore("P" + i, i * 10);
        }
        Assert.False(board.IsHighscore(20));
        Assert.True(board.IsHighscore(21));
        Reload();
        Assert.Equal("leaderboard: " + string.Join(", ", Enumerable.Range(0, 10).Select(i => $"{i + 1}. P{11 - i} {110 - 10 * i}")), Program.Leaderboard(scene));
    }

    [Fact]
    public void Quest_hits_count_after_the_delay_once_each_and_not_after_the_last_quest()
    {
        GameObject cone = Goal("Cone"), barrel = Goal("Barrel");
        // A hit before the quest delay counts toward no quest. Afterwards, the same cone counts
        // once, and barrels past 2 are ignored once the last quest is done.
        Hit(cone);
        Assert.Null(scene.questManager.GetCurrentQuest());
        Frames(260);
        Hit(cone);
        Hit(cone);
        Assert.Equal("1/2", scene.questProgress.text);
        Hit(Goal("Cone"));
        Hit(barrel);
        Hit(Goal("Barrel"));
        Hit(Goal("Barrel"));
        Assert.Equal(new[] { 2, 2 }, scene.questManager.quests.Select(q => q.progress));
        Assert.Single(scene.questCompletion.triggers);
    }

    [Fact]
    public void The_road_keeps_three_sections_and_its_stages_wrap_from_spring_to_summer()
    {
        // One spawn and one removal leave the first section at 200, with its coin at 230.
        scene.roadSpawner.SpawnSection();
        scene.roadSpawner.RemoveSection();
        Assert.Equal(200, scene.roadSpawner.GetSectionStartPosition());
        Assert.Equal(230, GameObject.FindWithTag("Coin").transform.position.z);
        scene.roadSpawner.stage = RoadSpawner.Stage.Spring;
        scene.roadSpawner.PrepareNextStage();
        Assert.Equal(RoadSpawner.Stage.Summer, scene.roadSpawner.stage);
    }

    /// <summary>
    /// Calls the handler directly, as though the car had entered that many spawn triggers.
    /// </summary>
    private void Triggers(int count)
    {
        for (int i = 0; i < count; i++)
        {
            scene.gameManager.RoadTriggerEntered();
        }
    }

    /// <summary>
    /// Each call makes a new object, so hits on fresh goals can be told apart from repeated hits on
    /// one goal.
    /// </summary>
    private static GameObject Goal(string tag) => new GameObject(tag) { tag = tag };

    private void Hit(GameObject goal)
    {
        // Sends the car the same message that Physics sends for a solid collider, without moving
        // the car.
        scene.car.SendMessage("OnCollisionEnter", new Collision { gameObject = goal });
    }

    /// <summary>
    /// Unpowered wheels are expected to keep a sideways stiffness of 1.
    /// </summary>
    private void AssertGrip(float forward, float poweredSideways)
    {
        foreach (WheelController w in scene.carController.wheels)
        {
            Assert.Equal(forward, w.WheelCollider.forwardFriction.stiffness);
            Assert.Equal(w.canPower ? poweredSideways : 1, w.WheelCollider.sidewaysFriction.stiffness);
        }
    }
}

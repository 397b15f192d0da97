using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a cleared world, empty PlayerPrefs and a fresh scene that has run its first
/// frame.
/// </summary>
public abstract class SceneTest
{
    protected Scene scene;

    protected SceneTest()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "car-game-tests", "PlayerPrefs.json");
        PlayerPrefs.DeleteAll();
        Reload();
    }

    /// <summary>Clears the world and builds the scene anew, keeping PlayerPrefs.</summary>
    protected void Reload()
    {
        Engine.Clear();
        scene = new Scene();
        Engine.Frame();
    }

    protected void Run(string command) => Assert.True(Program.Run(scene, command));

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>Runs frames until done holds, at most a minute of them.</summary>
    protected static void Until(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    protected void DriveTo(float z)
    {
        Engine.SetAxis("Up", 1);
        Until(() => scene.car.transform.position.z >= z);
        Engine.SetAxis("Up", 0);
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected WheelCollider FrontWheel(bool right)
    {
        return scene.car.GetComponentsInChildren<WheelController>().Single(w => w.canSteer && w.transform.localPosition.x > 0 == right).WheelCollider;
    }
}

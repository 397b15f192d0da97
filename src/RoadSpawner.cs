using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the endless road: sections of 200 units end to end along z from the spawner's own z, each
/// from the prefab of the current stage.
/// </summary>
public class RoadSpawner : MonoBehaviour
{
    /// <summary>
    /// The stages in the order they follow each other. A round starts in Summer.
    /// </summary>
    public enum Stage { Summer, Winter1, Winter2, Spring }

    public const float SectionLength = 200f;

    public GameObject[] sectionPrefabs; // One per stage, indexed by Stage
    public Stage stage = Stage.Summer;

    private readonly Queue<GameObject> sections = new Queue<GameObject>();
    private float roadEnd;

    /// <summary>
    /// The section the car is on and two ahead, so the trigger that leaves 2 sections prepares a
    /// stage whose first section the car reaches when none is left.
    /// </summary>
    void Start()
    {
        roadEnd = transform.position.z;
        for (int i = 0; i < 3; i++)
        {
            SpawnSection();
        }
    }

    public void SpawnSection()
    {
        Vector3 position = new Vector3(transform.position.x, transform.position.y, roadEnd);
        sections.Enqueue(Instantiate(sectionPrefabs[(int)stage], position, Quaternion.identity));
        roadEnd += SectionLength;
    }

    public void RemoveSection()
    {
        Destroy(sections.Dequeue());
    }

    /// <summary>
    /// Sections spawned from now on belong to the next stage; after Spring comes Summer again.
    /// </summary>
    public void PrepareNextStage()
    {
        stage = stage == Stage.Spring ? Stage.Summer : stage + 1;
    }

    /// <summary>
    /// Where the oldest section still standing, the one the car is on, begins.
    /// </summary>
    public float GetSectionStartPosition()
    {
        return roadEnd - sections.Count * SectionLength;
    }
}

/*
 * Cycles the material in slot materialIndex of the player's renderer through the materials array,
 * forward or backward, wrapping at both ends.
 */
using UnityEngine;

public class ChangeMaterial : MonoBehaviour
{
    public Material[] materials;
    public int selectedMaterial = 0;
    public GameObject Player;
    public int materialIndex;
    public void NextMaterial()
    {

        // With 3 materials, index 2 wraps to 0.
        selectedMaterial = (selectedMaterial + 1) % materials.Length;
        Renderer renderer = Player.GetComponent<Renderer>();
        // Renderer.materials returns a copy of the array, so the slot is set on the copy and the
        // whole array is assigned back.
        Material[] materialsArray = renderer.materials;
        materialsArray[materialIndex] = materials[selectedMaterial];
        renderer.materials = materialsArray;


    }
    public void PreviousMaterial()
    {
        Renderer renderer = Player.GetComponent<Renderer>();
        selectedMaterial--;
        if(selectedMaterial < 0)
        {
            // Adding the length wraps -1 to the last index.
            selectedMaterial += materials.Length;
        }

        Material[] materialsArray = renderer.materials;
        materialsArray[materialIndex] = materials[selectedMaterial];
        renderer.materials = materialsArray;

    }
}

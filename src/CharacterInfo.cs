using UnityEngine;

/// <summary>
/// How a character looks on the stairs
/// </summary>
public class CharacterInfo : MonoBehaviour
{
    /// <summary>
    /// Mesh of the stairs for this character
    /// </summary>
    public Mesh stairMesh;

    /// <summary>
    /// Material of the stairs for this character
    /// </summary>
    public Material material;
}

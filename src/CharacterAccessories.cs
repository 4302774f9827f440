/*
 * Holds one accessory's name, both prices and shop icon.
 */
using UnityEngine;

public class CharacterAccessories : MonoBehaviour
{
    public string accessoryName;
    public int cost;
    public int premiumCost;
    public Sprite accessoryIcon;
}

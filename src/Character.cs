/*
 * Holds a playable character's prices, animator, icon, sounds and accessory objects.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    public string characterName;
    public int cost;
    public int premiumCost;

    public CharacterAccessories[] accessories;

    public Animator animator;
    public Sprite icon;

    [Header("Sound")]
    public AudioClip jumpSound;
    public AudioClip hitSound;
    public AudioClip deathSound;

    /// <summary>
    /// Turns on only the accessory whose index matches PlayerData.instance.usedAccessory and turns
    /// off all the others. An index outside the array leaves every accessory hidden.
    /// </summary>
    public void SetupAccesory(int accessory)
    {
        for(int i = 0; i < accessories.Length; ++i)
        {
            if (i == PlayerData.instance.usedAccessory)
                accessories[i].gameObject.SetActive(true);
            else
                accessories[i].gameObject.SetActive(false);
        }
    }
}

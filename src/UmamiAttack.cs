/*
 * Describes one umami attack as an asset: its UI text, icon and color, its gameplay data (trigger
 * name, umami cost, amount, shell tech and tutorial), and its store cost. BoxGroup sorts these
 * into inspector boxes, and the class holds no logic.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Equippables/Umami Attack")]
public class UmamiAttack : ScriptableObject
{
    [BoxGroup("UI Info"), Localized]
    public string displayName;
    [Localized,BoxGroup("UI Info")]
    public string description;
    [BoxGroup("UI Info")]
    public Sprite icon;
    [BoxGroup("UI Info")]
    public Material iconMaterial;
    [BoxGroup("Gameplay")]
    public string triggerName;
    [BoxGroup("Gameplay")]
    public int umamiCost;
    [BoxGroup("Gameplay")]
    public int amount;
    [BoxGroup("Gameplay")]
    public TechHolder.ShellTech shellTech;
    /// <summary>
    /// This is saved as an integer, so it depends on the member order of
    /// TutorialCollection.Tutorials.
    /// </summary>
    [BoxGroup("Gameplay")]
    public TutorialCollection.Tutorials tutorial;

    [BoxGroup("UI Info")]
    public Color color = Color.white;

    /// <summary>
    /// New attacks default to a store cost of 20.
    /// </summary>
    [BoxGroup("Store Info")]
    public int adaptationPurchaseCost = 20;
}

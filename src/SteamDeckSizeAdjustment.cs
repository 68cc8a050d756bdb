/*
 * This runs once at Start and acts only when GameManager.isSteamDeck is set. It then applies the
 * chosen overrides to this object: uniform scale, local position, and TextMeshPro minimum and
 * maximum font sizes.
 */
using UnityEngine;
using TMPro;

public class SteamDeckSizeAdjustment : MonoBehaviour
{
    [SerializeField]
    public bool changeScale = true;
    [SerializeField]
    public float scale = 1f;
    [SerializeField]
    public bool changePosition;
    [SerializeField]
    public Vector2 position;

    [SerializeField]
    public bool changeText;
    [SerializeField]
    public TextMeshProUGUI text;
    /// <summary>
    /// x is the minimum font size and y the maximum.
    /// </summary>
    [SerializeField]
    public Vector2 textSizeMinMax;    //For TMPRO texts

    private void Start()
    {
        if(GameManager.isSteamDeck)
        {
            if (changeScale)
            {
                transform.localScale = Vector3.one * scale;
            }
            if(changePosition)
            {
                // position is a Vector2, so local z becomes 0.
                transform.localPosition = position;
            }
            if(changeText && text)
            {
                text.fontSizeMin = textSizeMinMax.x;
                text.fontSizeMax = textSizeMinMax.y;
            }
        }
    }
}

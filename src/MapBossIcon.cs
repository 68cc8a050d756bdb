/*
 * On enable, shows a boss map icon if the current save marks the boss as seen or killed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapBossIcon : MonoBehaviour
{
    public Image image;
    public ProgressReaderBase.ChoiceEnum seenChoice;
    public ProgressReaderBase.ChoiceEnum killedChoice;

    void OnEnable()
    {
        bool killed = IsKilled();
        bool show = (CrabFile.current.progressData[ProgressReaderBase.ParseChoice(seenChoice)].unlocked || killed);

        image.enabled = show;

        // The first child, if any, toggles together with the image.
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(show);
        }
        if (show)
        {
            image.color = Color.white;
        }
        
        // Killed overrides seen, so a defeated boss is black while a seen, living one stays white.
        if (killed)
        {
            image.color = Color.black;
        }
    }

    public bool IsKilled()
    {
        return CrabFile.current.progressData[ProgressReaderBase.ParseChoice(killedChoice)].unlocked;
    }
}

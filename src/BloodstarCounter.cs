/*
 * On enable, fills the image to the saved BloodstarLimb count over five, so 3 limbs gives 0.6.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodstarCounter : MonoBehaviour
{
    public Image filledImage;

    void OnEnable()
    {
        if (CrabFile.current)
        {
            filledImage.fillAmount = CrabFile.current.inventoryData["BloodstarLimb"].amount / 5f;
        }
    }
}

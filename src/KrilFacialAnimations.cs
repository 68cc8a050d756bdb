/*
 * Dev key L toggles a facial animation mode on the player. The mode blocks player controls and
 * sets animator layer 6 to full weight. While it is on, each LateUpdate feeds smoothed stick input
 * into facial and mouth blend parameters. Layer 7's weight eases toward 1 while the camera axis
 * moves and back toward 0 otherwise.
 */
using UnityEngine;

public class KrilFacialAnimations : MonoBehaviour
{
    bool active;

    float leftx;
    float lefty;
    float rightx;
    float righty;
    float mouthLayerWeight;
    void LateUpdate()
    {
        if (GameManager.DevKeyDown(KeyCode.L))
        {
            active = !active;
            Player.singlePlayer.blockControls = active;
            if (active)
            {
                Player.singlePlayer.anim.SetLayerWeight(6, 1f);
            }
            else
            {
                Player.singlePlayer.anim.SetLayerWeight(6, 0);
            }
        }
        if (active)
        {
            float camMagnitude = Player.singlePlayer.input.GetCameraAxis().magnitude;
            // The 0.1 threshold ignores stick drift near the centre.
            if (camMagnitude > 0.1f)
            {
                // Rate 10 closes about a sixth of the gap per frame at 60 fps, giving quick
                // exponential easing.
                mouthLayerWeight = Mathf.Lerp(mouthLayerWeight, 1, Time.deltaTime * 10);
            }
            else
                mouthLayerWeight = Mathf.Lerp(mouthLayerWeight, 0, Time.deltaTime * 10);
            Player.singlePlayer.anim.SetLayerWeight(7, mouthLayerWeight);
            // The left stick drives the face and the controller camera axes drive the mouth, both
            // eased at rate 5.
            leftx = Mathf.Lerp(leftx, Player.singlePlayer.input.GetHorizontalAxis(), Time.deltaTime * 5);
            lefty = Mathf.Lerp(lefty, Player.singlePlayer.input.GetVerticalAxis(), Time.deltaTime * 5);

            rightx = Mathf.Lerp(rightx, Player.singlePlayer.input.GetCameraHorizontalAxisController(), Time.deltaTime * 5);

            righty = Mathf.Lerp(righty, Player.singlePlayer.input.GetCameraVerticalAxisController(), Time.deltaTime * 5);

            Player.singlePlayer.anim.SetFloat("FacialAnimationX", leftx);
            Player.singlePlayer.anim.SetFloat("FacialAnimationY", lefty);
            Player.singlePlayer.anim.SetFloat("MouthAnimationX", rightx);
            Player.singlePlayer.anim.SetFloat("MouthAnimationY", righty);
        }
    }
}

/*
 * Runs the end credits. On enable it stops the camera's end-cutscene lerp, blocks player controls
 * and hides the UI. It chooses a title-screen or in-game presentation by whether a StartScreen
 * instance exists. Pause leaves the credits, and holding confirm speeds up the animation.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ThanksForPlaying : MonoBehaviour
{
    public Animator anim;
    public GameObject backingBlack;
    public Canvas canvas;
    public Camera camera;

    public float fastForwardSpeed = 10f;
    private bool restarting;

    void OnEnable()
    {
        if(CameraController.instance)
        {
            CameraController.instance.CancelEndCutsceneLerp();
        }
        if(Player.singlePlayer)
        {
            Player.singlePlayer.blockControls = true;
            if(GUIManager.instance && !GUIManager.instance.allUIHidden) GUIManager.instance.ToggleAllUI();
        }
        anim.SetBool("TitleCredits", isTitleScreen);
        backingBlack.SetActive(!isTitleScreen);
        camera.gameObject.SetActive(!isTitleScreen);
        // On the title screen the canvas overlays the screen and the black backing and this camera
        // are turned off. In game the canvas renders through this camera.
        canvas.renderMode = isTitleScreen ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
    }

    void Update()
    {
        // The restarting flag makes Pause trigger Restart only once.
        if(!restarting && ReInput.players.GetPlayer(0).GetButtonDown("Pause"))
        {
            Restart();
        }
        // Holding confirm runs the animator at fastForwardSpeed (10 by default); releasing it
        // returns to normal speed.
        anim.speed = ReInput.players.GetPlayer(0).GetButton("UIConfirm") ? fastForwardSpeed : 1;
    }

    public void Restart()
    {
        // In game, this returns to the title. On the title screen, it destroys the credits and
        // re-initializes the start screen.
        if(!isTitleScreen)
            RestartGameManager.ReturnToTitle();
        else
        {
            Destroy(gameObject);
            StartScreen.instance.Init();
        }
        restarting = true;
    }

    private bool isTitleScreen
    {
        get
        {
            return StartScreen.instance != null;
        }
    }
}

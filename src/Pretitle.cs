using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class Pretitle : MonoBehaviour {

    public static Pretitle instance;
    /// <summary>
    /// Mirrors this component's enabled state, so other code can check it without holding a
    /// reference.
    /// </summary>
    public static bool preTitleActive = false;
    void Awake() {
        instance = this;
    }

    private void OnEnable() {
        preTitleActive = true;
	}

	private void OnDisable() {
        preTitleActive = false;
    }

	public void GoToTitle() {
        SceneManager.LoadSceneAsync("Title");
	}

	private void Start() {
        // Needed in order to apply audio settings upon game load rather than wait for Settings panel to initialize
        UserSettings.InitSettings(isPreLoad: true);
    }

}

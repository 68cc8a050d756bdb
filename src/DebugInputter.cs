using System;
using UnityEngine;
using UnityEngine.Events;

public class DebugInputter : MonoBehaviour
{
    [Serializable]
    public class DebugKey
    {
        public KeyCode inputKey;
        public UnityEvent DebugAction;

        public void CheckInput()
        {
            // Key presses go through GameManager.DevKeyDown and not Unity's Input directly.
            if (GameManager.DevKeyDown(inputKey))
                DebugAction.Invoke();
        }
    }

    public DebugKey[] debugKeys;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Length is read once per frame. A null entry in the array throws and stops the keys after
        // it.
        for (int i = 0, len = debugKeys.Length; i < len; i++)
        {
            debugKeys[i].CheckInput();
        }
    }

    public void TestProne()
    {
    }
}

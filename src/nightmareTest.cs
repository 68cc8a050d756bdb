/*
 * A keyboard tool: period and comma step an index through a list of objects, and space toggles the
 * selected object. A text field shows the index and which objects are active.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class nightmareTest : MonoBehaviour
{
    public TextMeshProUGUI text;
    public List<GameObject> objs;

    private int currentIndex = 0;

    void Start()
    {
        UpdateText();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Period))
        {
            Move(1);
        }
        if (Input.GetKeyDown(KeyCode.Comma))
        {
            Move(-1);
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ToggleIndex(currentIndex);
        }
    }

    void ActivateAll()
    {
    }

    void Move(int dir)
    {
        currentIndex += dir;
        // Wraps at both ends: with 4 objects, stepping up from 3 gives 0 and stepping down from 0
        // gives 3.
        if (currentIndex >= objs.Count) { currentIndex = 0; }
        else if (currentIndex < 0) { currentIndex = objs.Count - 1; }
        UpdateText();
    }

    void ToggleIndex(int index)
    {
        // Uses activeInHierarchy, so an object under an inactive parent can only be set active,
        // never toggled off.
        objs[index].SetActive(!objs[index].activeInHierarchy);
        
        UpdateText();
    }

    void UpdateText()
    {
        text.text = "Current index: " + currentIndex + "\nActive indices: ";
        for (var i = 0; i < objs.Count; i++)
        {
            if(objs[i].activeInHierarchy)
            text.text += i + ", ";
        }
    }
}

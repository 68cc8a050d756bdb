/*
 * Records snapshots of a source object and turns them into an AfterImage animation.
 * StartFrameCollection sets imageCount to 0, which lets FixedUpdate work. Every t seconds
 * FixedUpdate clones source at its current pose into frameCaches until imageCount reaches
 * imageGoal. EndFrameCollection then suspends collection, gives the clones to a new AfterImage
 * instance and resets the goal to 10. An imageCount of -1 marks the idle state.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class AfterImageMaker : MonoBehaviour
{
    public GameObject source;
    public float timer = 0;
    public float t = 1;
    public float imageGoal = 1;
    [ReadOnly]
    public float imageCount = -1;
    public AfterImage animPrefab;

    public List<GameObject> frameCaches;

    private bool isPressed;

    private void Start()
    {
        InitFramed();
    }

    public void InitFramed()
    {
        frameCaches.Clear();
    }

    private void Update()
    {
        // Holding B raises imageGoal once per rendered frame, which lengthens a collection already
        // in progress.
        isPressed = Input.GetKey(KeyCode.B);
        if (isPressed)
        {
            imageGoal++;
        }
    }

    private void FixedUpdate()
    {
        if (imageCount < 0)
        {
            return;
        }

        if (Time.fixedTime - timer > t)
        {
            // With imageGoal 3, ticks one to three each add a clone and tick four ends the
            // collection, so the clone count equals the goal.
            if (imageCount >= imageGoal)
            {
                EndFrameCollection();
            }
            else
            {
                imageCount++;
                CreateImageOfSource();
            }

            timer = Time.fixedTime;
        }
    }

    [Button]
    public void CreateImageOfSource()
    {
        GameObject f = Instantiate(source, source.transform.position, source.transform.rotation);
        frameCaches.Add(f);
    }

    public void EndFrameCollection()
    {
        SuspendCollection();
        CreateAnim();
        imageGoal = 10;
    }

    public void CreateAnim()
    {
        var anim = Instantiate(animPrefab);
        anim.frames = new List<GameObject>();

        foreach (GameObject frame in frameCaches)
        {
            anim.frames.Add(frame);
            // Reparenting moves each clone under the animation object, so clearing frameCaches
            // afterwards leaves the clones in place as its frames.
            frame.transform.SetParent(anim.transform);
        }

        InitFramed();
    }

    [Button]
    public void StartFrameCollection()
    {
        imageCount = 0;
        InitFramed();
    }

    public void SuspendCollection()
    {
        imageCount = -1;
    }

    public void DeleteAllComp(GameObject s)
    {
        var comps = s.GetComponents<Component>();
        for (int i = 0; i < comps.Length; i++)
        {
            // Transform is skipped because Unity does not allow destroying it.
            if (comps[i] is Transform)
                continue;

            Destroy(comps[i]);
        }
    }

    public void DeleteChildAfter2(GameObject s)
    {
        // childCount is read once. Destroy is deferred to the end of the frame, so the indices
        // stay valid while every child from index 2 on is destroyed.
        int l = s.transform.childCount;
        for (int i = 0; i < l; i++)
        {
            if (i == 0 || i == 1)
                continue;

            Destroy(s.transform.GetChild(i).gameObject);
        }
    }
}

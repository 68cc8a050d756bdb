/*
 * Inspector buttons open, reset or randomize a building's openings, each made of boards that are
 * shown or hidden and rotators turned about their own up axis from a stored base rotation. The
 * locked flag makes a building ignore every per-building action. The all-buildings buttons just
 * call the per-building method on each instance found in the scene, so locked buildings stay
 * untouched there too.
 */
using System.Linq;
using UnityEngine;
using NaughtyAttributes;

public class ModKitRandomizeDetails : MonoBehaviour
{
    /// <summary>
    /// When true, AllOpen, ResetThis and RandomizeThis return at once without changing anything.
    /// </summary>
    public bool locked;
    [Header("Randomization Settings")]
    public RandomOpening[] openings;
    [Button("All Open This Building")]
    public void AllOpen()
    {
        if(locked)
        {
            return;
        }
        for(int i = 0; i < openings.Length; i++)
        {
            for (int n = 0;n < openings[i].boards.Length; n ++)
            {
                openings[i].boards[n].SetActive(false);
            }
            for(int n = 0; n < openings[i].rotators.Length; n++)
            {
                // Restoring the base rotation first makes the following swing absolute instead of
                // adding to the angle left by an earlier call.
                openings[i].rotators[n].obj.transform.localEulerAngles = openings[i].rotators[n].zeroRotation;
                // Turns by minMax.y degrees about the object's own up axis through its own
                // position, the upper end of the rotator's range.
                openings[i].rotators[n].obj.transform.RotateAround(openings[i].rotators[n].obj.transform.position, openings[i].rotators[n].obj.transform.up, openings[i].rotators[n].minMax.y);
            }
        }
    }
    [Button("Reset This Building")]
    public void ResetThis()
    {
        if (locked)
        {
            return;
        }
        for (int i = 0; i < openings.Length; i++)
        {
            for (int n = 0; n < openings[i].boards.Length; n++)
            {
                openings[i].boards[n].SetActive(true);
            }
            for (int n = 0; n < openings[i].rotators.Length; n++)
            {
                openings[i].rotators[n].obj.transform.localEulerAngles = openings[i].rotators[n].zeroRotation;
            }
        }
    }
    [Button("Reset All Buildings")]
    protected void ResetAll()
    {

        // ResetThis checks each instance's own locked flag, so locked buildings are skipped here
        // as well.
        ModKitRandomizeDetails[] allRandomizers = Enumerable.ToArray(FindObjectsOfType<ModKitRandomizeDetails>());
        for (int i = 0; i < allRandomizers.Length; i++)
        {
            allRandomizers[i].ResetThis();
        }
    }
    [Button("Randomize This Building")]
    public void RandomizeThis()
    {
        if (locked)
        {
            return;
        }
        for (int i = 0; i < openings.Length; i++)
        {
            // Integer Random.Range excludes 100, giving 0 to 99; values 16 to 99 open the opening,
            // 84 chances in 100, and 0 to 15 reset it, 16 in 100.
            if (Random.Range(0, 100) > 15)
            {
                for (int n = 0; n < openings[i].boards.Length; n++)
                {
                    openings[i].boards[n].SetActive(false);
                }
                for (int n = 0; n < openings[i].rotators.Length; n++)
                {
                    openings[i].rotators[n].obj.transform.localEulerAngles = openings[i].rotators[n].zeroRotation;
                    // Float Random.Range picks an angle between minMax.x and minMax.y inclusive,
                    // so minMax (10, 90) swings anywhere from 10 to 90 degrees.
                    openings[i].rotators[n].obj.transform.RotateAround(openings[i].rotators[n].obj.transform.position, openings[i].rotators[n].obj.transform.up, Random.Range(openings[i].rotators[n].minMax.x, openings[i].rotators[n].minMax.y));
                }
            }
            else
            {
                for (int n = 0; n < openings[i].rotators.Length; n++)
                {
                    openings[i].rotators[n].obj.transform.localEulerAngles = openings[i].rotators[n].zeroRotation;
                }
                for (int n = 0; n < openings[i].boards.Length; n++)
                {
                    openings[i].boards[n].SetActive(true);
                }
            }
        }
    }
    [Button("Randomize All Buildings")]
    protected void RandomizeAll()
    {
        ModKitRandomizeDetails[] allRandomizers = Enumerable.ToArray(FindObjectsOfType<ModKitRandomizeDetails>());
        for (int i = 0; i < allRandomizers.Length; i++)
        {
            allRandomizers[i].RandomizeThis();
        }
    }

}
[System.Serializable]
public class RandomOpening
{
    public GameObject[] boards;
    public RandomRotator[] rotators;
    public RandomOpening(GameObject[] boards, RandomRotator[] rotators)
    {
        this.boards = boards;
        this.rotators = rotators;
    }
}
[System.Serializable]
public class RandomRotator
{
    public GameObject obj;
    public Vector3 zeroRotation;
    /// <summary>
    /// x and y are the lowest and highest swing angles in degrees; AllOpen uses y alone.
    /// </summary>
    public Vector2 minMax;
    public RandomRotator(GameObject obj, Vector3 zeroRotation, Vector2 minMax)
    {
        this.zeroRotation = zeroRotation;
        this.obj = obj;
        this.minMax = minMax;
    }
}

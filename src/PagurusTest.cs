/*
 * Sets the grass material's current speed to 2 on start and again on destroy; Rawr sets it to -10
 * in between.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

public class PagurusTest : MonoBehaviour
{
    public string s = "Pagurus, of the Twin Utensils";
    public Material grass;

    public void Start()
    {
        grass.SetFloat("_GrassCurrentSpeed", 2);
    }

    public void Rawr()
    {
        grass.SetFloat("_GrassCurrentSpeed", -10);
    }

    private void OnDestroy()
    {
        grass.SetFloat("_GrassCurrentSpeed", 2);
    }
}

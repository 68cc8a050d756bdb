/*
 * Each frame, turns both acceleration vectors from the player view's local axes into world
 * directions and writes them onto the cloth.
 */
using UnityEngine;

public class LocalSpaceClothControl : MonoBehaviour
{

    public Vector3 externalAcceleration;
    public Vector3 randomAcceleration;
    public Cloth cloth;

    void Update()
    {
        cloth.externalAcceleration = Player.singlePlayer.view.transform.TransformDirection(externalAcceleration);
        cloth.randomAcceleration = Player.singlePlayer.view.transform.TransformDirection(randomAcceleration);
    }
}

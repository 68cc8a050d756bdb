using System;
using Dreamteck.Splines;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Carries this object from the start of a spline to its end, speeding up to splineMaxSpeed
/// (units per second). It waits while canUpdatePosition is off, for example until a loading
/// screen has gone.
/// </summary>
public class MoverSpline : MonoBehaviour
{
    [Required] public SplineComputer spline;
    public float splineMaxSpeed = 5f;
    public float acceleration = 5f;
    public bool canUpdatePosition = true;
    public bool destroyOnArrive;

    [ReadOnly, SerializeField] private double percent;
    private float speed;

    public void StartUpdatePosition()
    {
        canUpdatePosition = true;
    }

    private void Update()
    {
        if (!canUpdatePosition || !spline)
        {
            return;
        }

        double length = spline.CalculateLength();
        if (length <= 0)
        {
            return;
        }

        speed = Mathf.MoveTowards(speed, splineMaxSpeed, acceleration * Time.deltaTime);
        percent = Math.Min(1.0, percent + speed * Time.deltaTime / length);
        transform.position = spline.EvaluatePosition(percent);

        if (percent >= 1.0)
        {
            canUpdatePosition = false;
            if (destroyOnArrive)
            {
                Destroy(gameObject);
            }
        }
    }
}

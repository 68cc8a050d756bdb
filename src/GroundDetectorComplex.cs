/*
 * Subclass adding nothing; behaves exactly as the GroundDetector base.
 */
using UnityEngine;
using PelbeLia;
using NaughtyAttributes;

public class GroundDetectorComplex : GroundDetector
{
}

/*
 * Marks fields for a NaughtyAttributes drawer; the attribute itself carries no data.
 */
using NaughtyAttributes;
using System;
using UnityEngine;

[AttributeUsageAttribute(System.AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
public class LocalizedAttribute : DrawerAttribute
{
    public LocalizedAttribute()
    {
    }
}

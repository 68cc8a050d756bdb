/*
 * A NaughtyAttributes drawer marker for fields with no members, allowed more than once per field.
 */
using System;
using UnityEngine;

using NaughtyAttributes;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ShowFixedFramesAttribute : DrawerAttribute
{
}

/*
 * Unity property attribute with a string array of names, constructed from an enum type.
 */
using NaughtyAttributes;
using System;
using UnityEngine;


public class EnumNamedArrayAttribute : PropertyAttribute
{
    public string[] names;
    public EnumNamedArrayAttribute(Type names_enum_type)
    {
    }
}

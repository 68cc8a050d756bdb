/*
 * Property attribute with a names array, built from an enum Type argument.
 */
using UnityEngine;

public class EnumNamedSkillAttribute: PropertyAttribute
{
    public string[] names;
    public EnumNamedSkillAttribute(System.Type names_enum_type)
    {
        
    }

}

/// <summary>
/// A named unlock that starts locked. TreeSkill and WorldSkill add the enum id behind the name.
/// </summary>
[System.Serializable]
public class Skill
{
    public string name;
    public bool unlocked;
}

/*
 * Button for one encounter in a fight club list: it shows the encounter's name and description in
 * the list's thumbnail on Select, and loads the encounter in the test gym on Click.
 */
using UnityEngine;

public class FightClubButtonFlag : ButtonFlag
{
    FightclubButtonList list;
    EncounterData data;

    public void Initialize(FightclubButtonList list, EncounterData data)
    {
        this.list = list;
        this.data = data;
        label.text = data.displayName;
    }

    public void Select()
    {
        list.thumbnail.description.text = data.description;
        list.thumbnail.displayName.text = data.displayName;
    }

    public void Click()
    {
        list.testGymEncounter.LoadEncounter(data);
    }
}

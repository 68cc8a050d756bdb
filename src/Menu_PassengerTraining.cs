/*
 * Menu window for passenger training. Its custom open routine refreshes the cost shown on each
 * training button, then runs the base open routine. FindButtons fills the button array from child
 * objects and is exposed as an inspector button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class Menu_PassengerTraining : MenuWindow
{
    public MenuWindow menuPrefab = null;

    public PassengerTrainingButton[] buttons = null;
    

    [Button("Align Button")]
    public void AlignButtonsWithData()
    {
        print("Align STart");
        for (int i = buttons.Length - 1; i >= 0; i--)
        {
        }
    }


    public void RefreshButtonCosts()
    {
        for (int i = buttons.Length - 1; i >= 0; i--)
        {
            buttons[i].RefreshCost();
        }
    }

    [Button("Find Buttons")]
    public void FindButtons()
    {
        buttons = GetComponentsInChildren<PassengerTrainingButton>();
    }

    protected override IEnumerator CustomOpenRoutine()
    {
        print("Opened Menu Passenger Custom");
        AlignButtonsWithData();
        RefreshButtonCosts();
        return base.CustomOpenRoutine();
    }
}

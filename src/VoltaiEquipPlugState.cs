/*
 * When Voltai has nothing plugged in, plugs it into the appliance nearest its left plug and starts
 * that appliance's attack routine if it is inactive. It then waits one second, and after that
 * until _next can be entered, before exiting. A range extender makes extendedChinSlamState the
 * next state.
 */
using System.Collections;
using UnityEngine;

public class VoltaiEquipPlugState : VoltaiState
{
    public AIState swimState;
    private VoltaiAppliance currentAppliance;
    public AIState extendedChinSlamState;

    protected override IEnumerator UpdateStateRoutine()
    {
        if (!voltai.pluggedAppliance)
        {
            currentAppliance = VoltaiAppliance.GetClosestAppliance(voltai.plugTransformL.position);
            if (currentAppliance is VoltaiRangeExtender)
            {
                _next = extendedChinSlamState;
            }
        }

        if (!currentAppliance.active && !voltai.pluggedAppliance)
        {
            currentAppliance.StartCoroutine(currentAppliance.AttackRoutine(voltai));
            voltai.pluggedAppliance = currentAppliance;
        }

        yield return new WaitForSeconds(1);

        while (!_next.CanEnterState())
        {
            yield return null;
        }
            
        ExitState();
    }
}

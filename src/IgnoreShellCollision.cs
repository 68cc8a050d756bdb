/*
 * Shortly after enabling, makes the required entity ignore collisions with every shell in
 * Shell.allShells at that moment. Shells added later are not covered.
 */
using NaughtyAttributes;
using UnityEngine;

public class IgnoreShellCollision : MonoBehaviour
{
    [Required]
    public Entity entity;
    private void OnEnable()
    {
        Invoke("IgnoreShells", 0.02f);
    }
    private void IgnoreShells()
    {
        for (int i = 0; i < Shell.allShells.Count; i++)
        {
            entity.IgnoreCollisions(Shell.allShells[i], 0);
        }
    }
}

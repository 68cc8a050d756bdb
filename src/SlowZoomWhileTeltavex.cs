using UnityEngine;

public class SlowZoomWhileTeltavex : MonoBehaviour
{
	[NaughtyAttributes.Required]
	public Enemy enemy;
	public float zoomAmount;
	CameraController.SlowZoomInstance zoomInstance;
	bool teltavex;

	void Awake()
	{
		// One instance is reused so the same object can later be removed.
		zoomInstance = new CameraController.SlowZoomInstance();
		zoomInstance.amount = zoomAmount;
	}

	void Update()
    {
        // Removes this component and any zoom it added once the enemy is gone.
        if(!enemy)
		{
			if(teltavex)
			{
				CameraController.instance.RemoveZoomInstance(zoomInstance);
				teltavex = false;
			}
			Destroy(this);
			return;
		}

        // Adds or removes the zoom only on teltavex changes, never twice in a row.
        if(!teltavex && enemy.teltavex)
		{
			CameraController.instance.AddZoomInstance(zoomInstance);
			teltavex = true;
		}
		else if(teltavex && !enemy.teltavex)
		{
			CameraController.instance.RemoveZoomInstance(zoomInstance);
			teltavex = false;
		}
    }
}

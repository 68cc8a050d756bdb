/*
 * Caps the frame rate by sleeping the main thread for whatever remains of each frame's time
 * budget.
 */
using System.Threading;
using UnityEngine;

public class FrameRateLimiter : MonoBehaviour
{
	public float MaxFrames = 9999;
	private float frameEnd;
	private void Start()
	{
		
	}

	private void Update()
	{
		// Targets below 4 are raised to 4, and no limit applies at 60 or above.
		if (this.MaxFrames < 4)
		{
			this.MaxFrames = 4;
		}

		if (this.MaxFrames < 60)
		{
			// At 30 fps the budget is about 33 ms. If 10 ms have passed since the last frameEnd,
			// the thread sleeps 23 ms.
			int num = (int)((1000.0 / this.MaxFrames) - ((Time.realtimeSinceStartup - this.frameEnd) * 1000.0));

			if (num > 0)
			{
				Thread.Sleep(num);
			}
			// frameEnd is updated only while a limit applies.
			this.frameEnd = Time.realtimeSinceStartup;
		}
	}
}

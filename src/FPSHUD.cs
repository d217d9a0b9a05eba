/*
 * Only in debug builds, averages the per-frame rate over updateInterval seconds and draws it in a
 * box at the top left. The box is green at 30 or more, yellow below 30 and red below 10.
 */
using UnityEngine;

public class FPSHUD : MonoBehaviour
{
	public float updateInterval = 0.5F;

	private float accum = 0;
	private int frames = 0;
	private float timeleft = 0;
	private float fps = 0;

	void Start()
	{
		timeleft = updateInterval;
	}

	void Update()
	{
		if (Debug.isDebugBuild)
		{
			timeleft -= Time.deltaTime;
			// Per-frame rate scaled by the time scale. When timeScale is 0, each frame adds 0.
			accum += Time.timeScale / Time.deltaTime;
			++frames;

			if (timeleft <= 0.0)
			{
				fps = accum / frames;
				// The accumulators reset only when the average is at least 30. Below that they
				// keep growing, and fps is recomputed every frame over a widening window.
				if (fps >= 30.0f)
				{
					timeleft = updateInterval;
					accum = 0.0F;
					frames = 0;
				}
			}
		}
	}

	void OnGUI()
	{
		if (Debug.isDebugBuild)
		{
			string format = System.String.Format("{0:F2} FPS", fps);
			GUI.color = Color.green;
			if (fps < 30)
			{
				GUI.color = Color.yellow;
			}

			if (fps < 10)
			{
				GUI.color = Color.red;
			}

			GUI.Box(new Rect(0, 0, 100, 20), format);
		}
	}
}

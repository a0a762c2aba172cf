using UnityEngine;
using TMPro;

/// <summary>
/// Averages the frame rate over updateInterval seconds. Each frame adds timeScale/deltaTime; at the
/// interval's end, fps is the mean of these values. The result is formatted together with the
/// device memory read once in Awake, shown when show_fps is set, and the counters reset.
/// </summary>
public class FPS : MonoBehaviour
{
	public float updateInterval = 1.0f;
	
	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	private string format;
	private float fps;
	
	public bool show_fps = false;
	
	private int memory_use;
	
	public string GetFPS()
	{
		return format;
	}
	
	public float GetFloatFPS()
	{
		return fps;
	}

	protected void Awake()
	{
		timeleft = updateInterval;
		memory_use = Pritaza.Native.GetDeviceMemory();
	}

	protected void Update()
	{
		// Skipping frames with zero delta avoids dividing by zero. With timeScale 1, frames of
		// 1/60 s and 1/30 s average to 45.
		if (Time.deltaTime <= 0.0f) return;
		
		timeleft -= Time.deltaTime;
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if (timeleft <= 0.0)
		{
			if (frames <= 0)
			{
				fps = 0;
			}
			else
			{
				fps = accum / frames;
			}

			format = System.String.Format("{0:F2} FPS | MemUse {1}", fps, memory_use);
			if (show_fps) transform.GetComponent<TextMeshPro>().text = format;
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}

using UnityEngine;

/// <summary>
/// Frame time for the board's moves, averaged over the last frames and capped, so one slow frame
/// does not make pieces jump. Read once a frame.
/// </summary>
public class SmoothTimer
{
	private const int FRAMES = 5;
	private const float MAX_DELTA = 0.1f;
	private float[] deltas = new float[FRAMES];
	private int count;
	private int next;
	private float lastTime;

	public void Start()
	{
		lastTime = Time.time;
		count = next = 0;
	}

	public float GetSmoothDeltaTime()
	{
		float now = Time.time;
		deltas[next] = System.Math.Min(now - lastTime, MAX_DELTA);
		lastTime = now;
		next = (next + 1) % FRAMES;
		if (count < FRAMES)
			count++;
		float sum = 0f;
		for (int i = 0; i < count; i++)
			sum += deltas[i];
		return sum / count;
	}
}

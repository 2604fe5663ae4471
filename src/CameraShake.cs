using UnityEngine;

/// <summary>
/// Shakes the scene's camera: shakeFor(duration, phase) moves it around its place by up to phase
/// units, fading out over duration seconds, then puts it back.
/// </summary>
public class CameraShake : MonoBehaviour
{
	private Vector3 origin;
	private float duration;
	private float amplitude;
	private float elapsed;

	public static void shakeFor(float duration, float phase)
	{
		Camera camera = FindObjectOfType<Camera>();
		if (camera == null)
			return;
		CameraShake shake = camera.GetComponent<CameraShake>();
		if (shake == null)
			shake = camera.gameObject.AddComponent<CameraShake>();
		else if (shake.enabled)
			shake.transform.localPosition = shake.origin;
		shake.origin = shake.transform.localPosition;
		shake.duration = duration;
		shake.amplitude = phase;
		shake.elapsed = 0f;
		shake.enabled = true;
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed >= duration)
		{
			transform.localPosition = origin;
			enabled = false;
			return;
		}
		float a = amplitude * (1f - elapsed / duration);
		transform.localPosition = origin + new Vector3(a * (float)System.Math.Sin(elapsed * 71f), a * (float)System.Math.Cos(elapsed * 53f), 0f);
	}
}

// Stand-in for UnityEngine.Camera, Screen and SystemInfo: a fixed portrait screen and an orthographic screen-to-world mapping.
using System;
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;
        // Mapping (exact inverse both ways): world = camera position + ((sx - W/2), (sy - H/2)) * (2 * orthographicSize / H), z = camera z + sz.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2f * orthographicSize / Screen.height;
            Vector3 c = go != null ? transform.position : Vector3.zero;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float k = 2f * orthographicSize / Screen.height;
            Vector3 c = go != null ? transform.position : Vector3.zero;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
        }
        // The first enabled camera among active objects (the stand-in has no tags to tell cameras apart).
        public static Camera main { get { foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) return c; return null; } }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class SystemInfo
    {
        // From the DEVICE_ID environment setting, else a fixed default, so a device keeps its identity across runs.
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? "device-1"; } }
    }
}

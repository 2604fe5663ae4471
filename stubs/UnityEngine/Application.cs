// Stand-in for UnityEngine.Application: a desktop player's platform and paths, the network setting, URLs, quitting and scene loading.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string data, persistent, pendingLevel;
        static bool pendingAdditive;

        /// <summary>A desktop player: the game then takes its non-bundle paths, pays through the store and keeps its console.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        /// <summary>Set by the host: NotReachable plays offline.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every address OpenURL was given, in order.</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static string loadedLevelName { get; private set; } = "";

        /// <summary>The project's Assets folder: UNITY_ASSETS, else the nearest folder holding Assets/ above the working or program directory.</summary>
        public static string dataPath
        {
            get { return data ?? (data = Environment.GetEnvironmentVariable("UNITY_ASSETS") is string s && s != "" ? Path.GetFullPath(s) : FindAssets()); }
            set { data = value; }
        }
        static string FindAssets()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
            return Path.GetFullPath("Assets");
        }
        /// <summary>RunAssets/persistent under the working directory, created on first use.</summary>
        public static string persistentDataPath
        {
            get { return persistent ?? (persistent = Directory.CreateDirectory(Path.GetFullPath(Path.Combine("RunAssets", "persistent"))).FullName); }
        }

        public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("OpenURL: " + url); }

        /// <summary>At the end of the frame: OnApplicationQuit to all, then Host.quitRequested for the host program.</summary>
        public static void Quit() { Host.AtEndOfFrame(() => { if (!Host.quitRequested) Host.Quit(); }); }

        public static void LoadLevel(string name) { Load(name, false); }
        public static void LoadLevelAdditive(string name) { Load(name, true); }
        static void Load(string name, bool additive)
        {
            pendingLevel = name; pendingAdditive = additive;
            Host.AtEndOfFrame(SwitchLevel);
        }

        /// <summary>The scene switch (at the end of a frame, or by the host at start): roots not kept with DontDestroyOnLoad
        /// are destroyed (LoadLevel only), Assets/Scenes/name.view is built into the scene, OnLevelWasLoaded(index) goes to all.</summary>
        public static void SwitchLevel()
        {
            string name = pendingLevel;
            bool additive = pendingAdditive;
            pendingLevel = null;
            if (name == null) return;
            string dir = Path.Combine(dataPath, "Scenes");
            var scenes = new List<string>();
            if (Directory.Exists(dir)) foreach (string f in Directory.GetFiles(dir, "*" + Views.Extension)) scenes.Add(Path.GetFileNameWithoutExtension(f));
            scenes.Sort(StringComparer.Ordinal);
            int index = scenes.IndexOf(name);
            if (index < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded: no " + Path.Combine(dir, name + Views.Extension)); return; }
            List<GameObject> roots = Views.Load(Path.Combine(dir, name + Views.Extension));
            if (!additive)
            {
                foreach (GameObject g in Host.Roots) if (!Host.IsKept(g)) Object.DestroyImmediate(g);
                loadedLevelName = name;
            }
            foreach (GameObject g in roots) Views.IntoScene(g);
            Host.SendToAll("OnLevelWasLoaded", index);
        }
    }
}

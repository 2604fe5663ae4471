// Stand-in for UnityEngine.WWW, AssetBundle and AssetBundleRequest: WWW reads file:// addresses and plain paths; asset bundles are not used on a desktop player.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Reads the file at once; `yield return www` resumes at the next frame. Other addresses fail with an error.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            if (url.Contains("://") && !url.StartsWith("file://")) { error = "unsupported address (only file:// and paths): " + url; return; }
            string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = "couldn't read " + path + ": " + e.Message; }
        }
        public override bool keepWaiting { get { return false; } }
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Holds no assets: the game reads bundles only on a phone.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return new AssetBundle(); }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest(); }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleRequest : CustomYieldInstruction
    {
        public override bool keepWaiting { get { return false; } }
        public Object asset { get { return null; } }
    }
}

// Stand-in for Unity's asset classes (TextAsset, Texture, Texture2D, AudioClip, Material): data holders, blank where the project has no art or sound.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public Texture() { }
        public Texture(string name) { this.name = name; }
    }

    public enum TextureFormat { Alpha8 = 1 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public readonly int width, height;
        public readonly TextureFormat format;
        public Texture2D(string name) : base(name) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity's Apply uploads the pixels changed by SetPixel
        /// to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
        public Vector2 mainTextureOffset { get; set; }
    }
}

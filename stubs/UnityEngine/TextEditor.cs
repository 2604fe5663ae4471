// Stand-in for UnityEngine.TextEditor and GUIContent: copying text to a clipboard kept in memory.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class TextEditor
    {
        /// <summary>The system clipboard: what Copy last put there.</summary>
        public static string clipboard = "";
        public GUIContent content = new GUIContent("");
        bool selectedAll;
        public void OnFocus() { selectedAll = true; }
        public void Copy() { if (selectedAll) clipboard = content.text; }
    }
}

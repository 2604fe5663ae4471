using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Role names and dirty words, read once at start from the config XML files
/// data/rolename.xml (prefix and name elements) and data/dirtyword.xml (word elements).
/// </summary>
public static class XmlManager
{
	private static List<string> _prefixes = new List<string>();
	private static List<string> _names = new List<string>();
	private static List<string> _dirtyWords = new List<string>();

	public static void Init()
	{
		XmlDocument roleNames = Load("data/rolename.xml");
		ReadTexts(roleNames, "prefix", _prefixes);
		ReadTexts(roleNames, "name", _names);
		ReadTexts(Load("data/dirtyword.xml"), "word", _dirtyWords);
	}

	private static XmlDocument Load(string path)
	{
		TextAsset ta = ResourceManager.inst.LoadConfig(path);
		if (ta == null) {
			return null;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(ta.text);
		return doc;
	}

	private static void ReadTexts(XmlDocument doc, string tag, List<string> list)
	{
		list.Clear();
		if (doc == null) {
			return;
		}
		foreach (XmlNode node in doc.GetElementsByTagName(tag)) {
			string text = node.InnerText.Trim();
			if (text.Length > 0) {
				list.Add(text);
			}
		}
	}

	/// <summary>
	/// A random prefix followed by a random name, e.g. "快乐的小猫".
	/// </summary>
	public static string GetRoleName()
	{
		string prefix = _prefixes.Count > 0 ? _prefixes[Random.Range(0, _prefixes.Count)] : string.Empty;
		string name = _names.Count > 0 ? _names[Random.Range(0, _names.Count)] : string.Empty;
		return prefix + name;
	}

	/// <summary>
	/// True when the text contains one of the dirty words, letters compared without case.
	/// </summary>
	public static bool GetDirtyWord(string text)
	{
		foreach (string word in _dirtyWords) {
			if (text.IndexOf(word, System.StringComparison.OrdinalIgnoreCase) >= 0) {
				return true;
			}
		}
		return false;
	}
}

/*
 * Lazily builds a single instance on first access, which reads data/strings.txt once into an
 * id-to-format dictionary. getString then fills a format with string.Format and returns null for
 * an unknown id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class StringTable {
    private static StringTable _inst;
    public static StringTable inst {
        get {
            if (_inst == null) {
                _inst = new StringTable();
                _inst.Init();
            }
            return _inst;
        }
    }

    private Dictionary<int, string> _formats = new Dictionary<int, string>();

    /**
     * Read strings from table,which lang is current locale.
     */
    void Init() {
        TextAsset data = ResourceManager.inst.LoadConfig("data/strings.txt");
        if (data == null) {
            return;
        }

        StringReader reader = new StringReader(data.text);
        string line = reader.ReadLine();
        while (line != null) {
            // Only lines with exactly one '=' are kept; a value containing '=' splits into three
            // tokens and its line is skipped. A non-numeric id makes int.Parse throw, and a
            // repeated id makes Add throw.
            string[] tokens = line.Split('=');
            if (tokens.Length == 2) {
                _formats.Add(int.Parse(tokens[0].Trim()), tokens[1]);
            }
            line = reader.ReadLine();
        }
    }

    /// <summary>
    /// For example, id 12 mapped to "Hello {0}" with the argument "Bob" gives "Hello Bob".
    /// </summary>
    public string getString(int id,params object[] args){
        string sMsg = null,sRet=null;
        if (ParserMsg(id,ref sMsg))
            sRet = string.Format(sMsg, args);
        return sRet;
    }

    private bool ParserMsg(int id, ref string ret)
    {
        string s = lookup(id);
        if (s == null)
            return false;
        ret = s;
        return true;
    }

    public string lookup(int id) {
        if (!_formats.ContainsKey(id)) {
            return null;
        }
        return _formats[id];
    }

}

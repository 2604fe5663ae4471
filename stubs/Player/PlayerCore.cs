// Stand-in for the Unity player's core: loads the first scene, runs frames and carries out typed commands; the host program and the tests drive it alike.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
	public class PlayerCore
	{
		public const string FirstScene = "start";
		public const string Help =
			"tap PATH | press PATH [FRAMES] | drag PATH PATH | type PATH TEXT | submit PATH | key NAME (back = Escape)\n" +
			"send PATH MESSAGE [ARG] | pause | resume | wait N | wait Ns | screen [PATH] | quit | help\n" +
			"PATH: names from a root joined by '/' (or from any object); quote a word that holds spaces.\n";

		public bool Quitting { get { return Host.quitRequested; } }

		/// <summary>Starts afresh, as a new process would (the engine, the game's static state, PlayerPrefs read again),
		/// builds the first scene and runs frames until the start settles.</summary>
		public void Start(string scene = FirstScene)
		{
			Host.Reset();
			ResetStatics();
			PlayerPrefs.FilePath = PlayerPrefs.FilePath;
			Application.LoadLevel(scene);
			Application.SwitchLevel();
			Settle();
		}

		/// <summary>Quits as the player does: OnApplicationQuit, then every object is destroyed (OnDestroy: the save writes its queue).</summary>
		public void Stop()
		{
			if (!Host.quitRequested) Host.Quit();
			foreach (GameObject r in Host.Roots) UnityEngine.Object.DestroyImmediate(r);
		}

		// Every static field of the game's classes back to its first value: cleared, then the static constructors run again.
		static void ResetStatics()
		{
			var types = new List<Type>();
			foreach (Type t in typeof(GameStart).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				types.Add(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
			foreach (Type t in types)
			{
				if (t.TypeInitializer == null) continue;
				var run = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true); // reflection will not run a static constructor twice
				ILGenerator il = run.GetILGenerator();
				il.Emit(OpCodes.Call, t.TypeInitializer);
				il.Emit(OpCodes.Ret);
				run.Invoke(null, null);
			}
		}

		/// <summary>Runs frames until the active objects and the scene stay unchanged for 15 frames and a quarter of a
		/// second of real time, a whole second while connected to the server (its replies come in meanwhile; the
		/// first of a kind can take that long, while each side builds its serializer), at most max frames.</summary>
		public int Settle(int max = 600)
		{
			string last = null;
			int n = 0, same = 0;
			var quiet = System.Diagnostics.Stopwatch.StartNew();
			while (n < max && (same < 15 || quiet.ElapsedMilliseconds < (ClientSocket.inst != null && ClientSocket.inst.Connected ? 1000 : 250)) && !Host.quitRequested)
			{
				Frames(1);
				n++;
				string now = Application.loadedLevelName + ":" + Count();
				if (now == last) same++;
				else { same = 0; quiet.Restart(); }
				last = now;
			}
			return n;
		}

		// Game time advances a fixed step a frame; a little real time between frames lets the server's replies come in.
		static void Frames(int n)
		{
			for (int i = 0; i < n && !Host.quitRequested; i++) { Host.Step(1); Thread.Sleep(2); }
		}

		/// <summary>Carries out one command line and returns what it prints.</summary>
		public string Run(string line)
		{
			List<string> a = Words(line);
			if (a.Count == 0) return "";
			try
			{
				switch (a[0])
				{
					case "tap": Tap(Need(a, 1)); break;
					case "press":
						GameObject p = Touchable(Need(a, 1));
						p.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
						Host.Step(a.Count > 2 ? int.Parse(a[2]) : 1);
						p.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
						break;
					case "drag": Drag(Need(a, 1), Need(a, 2)); break;
					case "type": UIInput input = InputOf(Need(a, 1)); input.isSelected = true; input.value = a.Count > 2 ? a[2] : ""; break;
					case "submit": InputOf(Need(a, 1)).Submit(); break;
					case "key": Host.PressKey(Key(a)); break;
					case "send":
						if (a.Count < 3) return "send PATH MESSAGE [ARG]\n";
						Need(a, 1).SendMessage(a[2], a.Count > 3 ? a[3] : null, SendMessageOptions.DontRequireReceiver);
						break;
					case "pause": Host.Pause(true); break;
					case "resume": Host.Pause(false); break;
					case "wait":
						string w = a.Count > 1 ? a[1] : "1";
						Frames(w.EndsWith("s") ? (int)Math.Ceiling(float.Parse(w.TrimEnd('s'), CultureInfo.InvariantCulture) / Host.FrameTime) : int.Parse(w));
						return "";
					case "screen": return a.Count > 1 ? Screen(Need(a, 1)) : Screen();
					case "quit": Host.Quit(); return "";
					case "help": return Help;
					default: return "unknown command " + a[0] + "; type help\n";
				}
			}
			catch (Exception e) { return "error: " + e.Message + "\n"; }
			Settle();
			return Host.quitRequested ? "the game quit\n" : "";
		}

		/// <summary>The active objects as an indented tree, with their labels, sprites, textures, toggles and inputs.</summary>
		public static string Screen()
		{
			var sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (GameObject r in Host.Roots) Tree(sb, r, 0);
			return sb.ToString();
		}

		/// <summary>One object and what is under it, each with its place on the screen (x, y in pixels), as the eye
		/// would see where things are (e.g. which board piece lies next to which).</summary>
		public static string Screen(GameObject g)
		{
			var sb = new StringBuilder();
			Tree(sb, g, 0, Camera.main ?? new Camera());
			return sb.ToString();
		}

		static void Tree(StringBuilder sb, GameObject g, int depth, Camera at = null)
		{
			if (!g.activeInHierarchy) return;
			sb.Append(' ', depth * 2).Append(g.name);
			if (at != null)
			{
				Vector3 p = at.WorldToScreenPoint(g.transform.position);
				sb.Append(" @").Append((int)Math.Round(p.x)).Append(',').Append((int)Math.Round(p.y));
			}
			foreach (UILabel l in g.GetComponents<UILabel>()) sb.Append(" \"").Append(l.text.Replace("\n", "\\n")).Append('"');
			foreach (UISprite s in g.GetComponents<UISprite>()) sb.Append(" sprite=").Append(s.spriteName);
			foreach (UITexture t in g.GetComponents<UITexture>()) if (t.mainTexture != null) sb.Append(" texture=").Append(t.mainTexture.name);
			foreach (UIToggle t in g.GetComponents<UIToggle>()) sb.Append(t.value ? " [x]" : " [ ]");
			foreach (UIInput i in g.GetComponents<UIInput>()) sb.Append(" input=\"").Append(i.value).Append('"');
			foreach (UIButton b in g.GetComponents<UIButton>()) sb.Append(b.isEnabled ? " (button)" : " (button off)");
			if (g.GetComponent<UIButton>() == null && g.GetComponent<UIEventListener>() != null) sb.Append(" (button)");
			sb.Append('\n');
			foreach (Transform c in g.transform) Tree(sb, c.gameObject, depth + 1, at);
		}

		/// <summary>An active object by its path: names from a root joined by '/', names that hold '/' included
		/// (e.g. "UI Root/gui/Sign/close"); a path that starts at no root may start at any object.</summary>
		public static GameObject Find(string path)
		{
			var all = new List<GameObject>();
			foreach (GameObject r in Host.Roots) All(r, all);
			foreach (GameObject g in all) if (Match(g, path) is GameObject f) return f;
			return null;
		}

		static void All(GameObject g, List<GameObject> list)
		{
			if (!g.activeInHierarchy) return;
			list.Add(g);
			foreach (Transform c in g.transform) All(c.gameObject, list);
		}

		static int Count()
		{
			var all = new List<GameObject>();
			foreach (GameObject r in Host.Roots) All(r, all);
			return all.Count;
		}

		static GameObject Match(GameObject g, string path)
		{
			if (!g.activeInHierarchy || !path.StartsWith(g.name, StringComparison.Ordinal)) return null;
			int end = g.name.Length;
			if (end < path.Length && path[end] == '[')
			{
				// name[n]: the n-th active object of that name under the same parent, from 1.
				int close = path.IndexOf(']', end);
				if (close < 0 || path.Substring(end + 1, close - end - 1) != Place(g).ToString()) return null;
				end = close + 1;
			}
			if (path.Length == end) return g;
			if (path[end] != '/') return null;
			string rest = path.Substring(end + 1);
			foreach (Transform c in g.transform) if (Match(c.gameObject, rest) is GameObject f) return f;
			return null;
		}

		static int Place(GameObject g)
		{
			int n = 0;
			foreach (GameObject o in g.transform.parent == null ? Host.Roots : g.transform.parent.Cast<Transform>().Select(t => t.gameObject))
			{
				if (o.activeInHierarchy && o.name == g.name) n++;
				if (o == g) break;
			}
			return n;
		}

		static GameObject Need(List<string> a, int i)
		{
			if (a.Count <= i) throw new ArgumentException(a[0] + " needs a path");
			return Find(a[i]) ?? throw new ArgumentException("no active object " + a[i]);
		}

		static UIInput InputOf(GameObject g) { return g.GetComponent<UIInput>() ?? throw new ArgumentException(g.name + " has no UIInput"); }

		static KeyCode Key(List<string> a)
		{
			string k = a.Count > 1 ? a[1] : "";
			if (k.Equals("back", StringComparison.OrdinalIgnoreCase)) return KeyCode.Escape;
			return Enum.TryParse(k, true, out KeyCode key) ? key : throw new ArgumentException("no key " + k);
		}

		/// <summary>A tap as NGUI gives it: OnPress(true), OnPress(false), OnClick.</summary>
		static void Tap(GameObject g)
		{
			Touchable(g);
			g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The object, if NGUI's raycast can find it: only an object with a collider that is on takes a tap or a press.</summary>
		static GameObject Touchable(GameObject g)
		{
			Collider col = g.GetComponent<Collider>();
			if (col == null || !col.enabled) throw new InvalidOperationException(g.name + " takes no taps (it has no collider that is on)");
			return g;
		}

		/// <summary>The mouse from one object's screen position to another's over four frames; the first object gets OnPress and OnDrag.</summary>
		static void Drag(GameObject a, GameObject b)
		{
			Camera cam = Camera.main ?? new Camera();
			Vector2 p0 = cam.WorldToScreenPoint(a.transform.position), p1 = cam.WorldToScreenPoint(b.transform.position), last = p0;
			Host.Mouse(p0, true);
			a.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			Host.Step(1);
			for (int i = 1; i <= 4; i++)
			{
				Vector2 p = Vector2.Lerp(p0, p1, i / 4f);
				Host.Mouse(p, true);
				a.SendMessage("OnDrag", p - last, SendMessageOptions.DontRequireReceiver);
				last = p;
				Host.Step(1);
			}
			Host.Mouse(p1, false);
			a.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}

		// Words split at spaces; "a quoted word" keeps its spaces. The last word of type and send takes the rest of the line.
		static List<string> Words(string line)
		{
			var words = new List<string>();
			int i = 0;
			line = line.Trim();
			while (i < line.Length)
			{
				if (line[i] == ' ') { i++; continue; }
				bool rest = words.Count > 0 && ((words[0] == "type" && words.Count == 2) || (words[0] == "send" && words.Count == 3));
				if (line[i] == '"')
				{
					int end = line.IndexOf('"', i + 1);
					if (end < 0) end = line.Length;
					words.Add(line.Substring(i + 1, end - i - 1));
					i = end + 1;
					continue;
				}
				int stop = rest ? line.Length : line.IndexOf(' ', i);
				if (stop < 0) stop = line.Length;
				words.Add(line.Substring(i, stop - i));
				i = stop;
			}
			return words;
		}
	}
}

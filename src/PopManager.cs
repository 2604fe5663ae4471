/*
 * Shows pop-up notices and tip boxes by instantiating a prefab under the scene's UIRoot and
 * writing text into its label. The int-id overloads look the text up through ParserMsg, optionally
 * run it through string.Format, and return silently when the id has no string; they then hand off
 * to the string overloads. The tipsbig path also stores the type in TipsbigController's static
 * field and calls its shopselect with the id.
 */
using UnityEngine;

public class PopManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}

	/// <summary>
	/// Shows the notice.
	/// </summary>
	/// <param name="msg">Message.</param>
	public static void showNotice (string msg)
	{
		// Needs an active UIRoot in the scene; the notice is parented under the one found.
		UIRoot root = FindObjectOfType<UIRoot> ();
		showPopNotice (root.transform, msg);
	}
	
	public static void showNotice (int id)
	{
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		showNotice (msg);
	}

	public static void showNotice (int id, params object[] args)
	{
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		// The table text is the format string, so its placeholders must match the args given.
		showNotice (string.Format (msg, args));
	}
	
	
	//弹出类提示信息
	public static void showtips (string msg,int type)
	{
		UIRoot root = FindObjectOfType<UIRoot> ();
		showtipsbig (root.transform, msg,type);
	}
	
	public static void showtips (int id,int type)
	{
		// shopselect runs here with a null parent and before the lookup, so it is called even when
		// the id has no string.
		TipsbigController.shopselect(id,null);
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		showtips (msg,type);
	}
	
	public static void showtips (int id, int type, params object[] args)
	{
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		showtips (string.Format (msg, args),type);
	}
	
	
	/// <summary>
	/// Shows the notice.
	/// </summary>
	/// <param name="_parent">_parent.</param>
	/// <param name="msg">Message.</param>
	public static void showPopNotice (Transform _parent, string msg)
	{
		GameObject go = ResourceManager.inst.InstantiatePrefab ("gui/PopNotice", _parent);
		// The prefab must contain the path tips 1/Sprite/txt holding a UILabel.
		UILabel label = go.transform.Find ("tips 1").transform.Find ("Sprite").transform.Find ("txt").gameObject.GetComponent<UILabel> ();
		label.text = msg;
		
	}

	/// <summary>
	/// Shows the notice.
	/// </summary>
	/// <param name="_parent">_parent.</param>
	/// <param name="id">Identifier.</param>
	public static void showPopNotice (Transform _parent, int id)
	{            
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		showPopNotice (_parent, msg);
	}

	/// <summary>
	/// Shows the notice.
	/// </summary>
	/// <param name="_parent">_parent.</param>
	/// <param name="id">Identifier.</param>
	/// <param name="args">Arguments.</param>
	public static void showPopNotice (Transform _parent, int id, params object[] args)
	{
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		showPopNotice (_parent, string.Format (msg, args));
	}
	
	//个人信息弹框弹出
	public static void showtipsbig(Transform _parent,string msg,int type)
	{
		GameObject go=ResourceManager.inst.InstantiatePrefab("gui/tipsbig",_parent);
		UILabel label = go.transform.Find ("Label").gameObject.GetComponent<UILabel> ();
		// The type goes into a static field of TipsbigController, set just before the label text.
		TipsbigController.type=type;
		label.text = msg;
	}
	public static void showtipsbig(Transform _parent,int id,int type)
	{
		string msg;
		if (!ParserMsg (id, out msg))
			return;
		TipsbigController.shopselect(id,_parent);
		showtipsbig(_parent, msg,type);
	}
	
	public static void showtipsbig(Transform _parent,int id,int type,params object[] args)
	{
		string msg;
		if (!ParserMsg (id, out msg)) {
			return;
		}
		showtipsbig(_parent, string.Format (msg, args),type);
		
	}
	
	/// <summary>
	/// A missing string leaves ret empty and returns false, so callers show nothing.
	/// </summary>
	private static bool ParserMsg (int id, out string ret)
	{
		string msg = StringTable.inst.lookup (id);
		if (msg == null) {
			ret = "";
			return false;
		} else
		ret = msg;
		return true;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}

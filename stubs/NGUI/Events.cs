// Stand-in for NGUI's events and controls (EventDelegate, UIEventListener, UIButton, UIButtonActivate, UIToggle, UIInput): they react to the OnClick/OnPress/OnDrag messages the host sends.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A call to run: a method of a component, named (as a view wires it), or a callback.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	[NonSerialized] Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) { m.Invoke(target, null); return true; }
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			d.Execute();
			if (d.oneShot) list.Remove(d);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate d = new EventDelegate(callback);
		list.Add(d);
		return d;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	// The game's own addition: frame rates it asks for (plain settings that nothing else reads).
	public static int defaultFrameRate = 30;
	public static int targetFrameRate = -1;

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mIsEnabled = true;

	// A disabled component or a button switched off does not answer a click.
	public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

// A click sets the target object active (state true) or inactive.
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick() { if (target != null) target.SetActive(state); }
}

// A check box or a tab. `startsActive` is the value the view gives; toggles of one non-zero group
// are exclusive, and a click does not turn off the one that is on.
public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> all = new List<UIToggle>();

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mSet, mValue;

	public bool value
	{
		get { return mSet ? mValue : startsActive; }
		set
		{
			if (value == this.value) return;
			mSet = true; mValue = value;
			if (value && group != 0)
				foreach (UIToggle t in all.ToArray()) if (t != this && t.group == group) t.value = false;
			EventDelegate.Execute(onChange);
		}
	}

	void OnEnable() { all.Add(this); }
	void OnDisable() { all.Remove(this); }
	void OnClick() { if (enabled && !(group != 0 && value)) value = !value; }
}

// A text field. The host types by setting `value` (and `isSelected`) and calls Submit(), as the
// phone's keyboard would on its enter key.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";
	[NonSerialized] int mCursor, mSelStart, mSelEnd;
	[NonSerialized] public bool isSelected;

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (value == mValue) return;
			mValue = value;
			mCursor = mSelStart = mSelEnd = value.Length;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	public int cursorPosition { get { return Math.Min(mCursor, mValue.Length); } set { mCursor = Mathf.Clamp(value, 0, mValue.Length); mSelStart = mSelEnd = mCursor; } }
	public int selectionStart { get { return Math.Min(mSelStart, mValue.Length); } set { mSelStart = Mathf.Clamp(value, 0, mValue.Length); } }
	public int selectionEnd { get { return Math.Min(mSelEnd, mValue.Length); } set { mSelEnd = Mathf.Clamp(value, 0, mValue.Length); } }

	public void Submit() { EventDelegate.Execute(onSubmit); }

	void OnClick() { isSelected = true; }
}

/*
 * Event payloads: EventBase carries a name and a value, and its parameterless constructor names
 * the event after its runtime type, which the generic DispatchEvent uses.
 */
using System;
using UnityEngine;

public class EventBase : System.Object{
	public object eventValue;	//prams
	public string eventName;	//event key
	
	public EventBase():base()
	{
		this.eventName = this.GetType().FullName;
	}
	public EventBase(string eventName, object ev):base()
	{
		this.eventValue = ev;
		this.eventName = eventName;
	}
	
}

public class ChatEvent : EventBase
{
	public int channel;
	public string content;
	public string name;
}

public class OpenPanelEvent : EventBase
{
	public string path;
	public bool isChche;
	public object param;
}

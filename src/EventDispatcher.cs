/*
 * A lazily created singleton that maps event names to lists of callbacks and calls them in
 * registration order under a lock on the dispatcher.
 */
using System.Collections.Generic;

public class EventDispatcher
{
	private static EventDispatcher instance;
	private Dictionary<string, List<EventCallback>> callbacks = new Dictionary <string, List<EventCallback>>();
		
	public static EventDispatcher Instance()
	{
		if(instance==null)
		{
			instance = new EventDispatcher();
		}
			return instance;
	}
	
	public void addEventListener(string eventName,EventCallback callback)
	{
		lock (this) {
            if (!callbacks.ContainsKey(eventName))
            {
                callbacks.Add(eventName, new List<EventCallback>());
            }
            // Duplicates are kept, so a callback added twice fires twice and Remove drops only one
            // copy.
            callbacks[eventName].Add(callback);
        }
	}
	
	public void removeEventListener(string eventName,EventCallback callback)
	{
		lock (this) {
		    if (!callbacks.ContainsKey(eventName))
	        {
		        return;
	        }
		   callbacks[eventName].Remove(callback);
	   }
	}

	public void DispatchEvent<T>(T eb) where T : EventBase
	{
		lock (this) {
			if (!callbacks.ContainsKey(eb.eventName))
			{
				return;
			}
			// Count is read on every pass, and the lock is reentrant for the same thread, so a
			// listener added by a callback during dispatch is also called in this dispatch.
			for(int i=0;i<callbacks[eb.eventName].Count;++i)
			{	
				EventCallback cb = callbacks[eb.eventName][i];
				if(cb!=null)
				cb(eb);
			}
		}
	}

	public void DispatchEvent(string eventName,object eventValue = null)
	{
		lock (this) {
			if (!callbacks.ContainsKey(eventName))
			{
				return;
			}
			EventBase eb = new EventBase(eventName,eventValue);
			
			for(int i=0;i<callbacks[eb.eventName].Count;++i)
			{	
				EventCallback cb = callbacks[eb.eventName][i];
				if(cb!=null)
				cb(eb);
			}
		}
	}
	
	public delegate void EventCallback (EventBase eb);
}

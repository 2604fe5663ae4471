/*
 * Checks the shared event dispatcher singleton. A listener registered under a string key gets each
 * dispatched value until it is removed. A typed event object reaches listeners keyed by its
 * class's full name.
 */
using System.Collections.Generic;
using Xunit;

public class EventDispatcherTests
{
    [Fact]
    public void ListenersGetTheEventUntilRemoved()
    {
        var got = new List<object>();
        EventDispatcher.EventCallback cb = eb => got.Add(eb.eventValue);
        EventDispatcher.Instance().addEventListener("test.event", cb);
        EventDispatcher.Instance().DispatchEvent("test.event", 7);
        // Removal uses the same delegate instance, so the dispatch of 8 reaches nobody.
        EventDispatcher.Instance().removeEventListener("test.event", cb);
        EventDispatcher.Instance().DispatchEvent("test.event", 8);
        Assert.Equal(new List<object> { 7 }, got);
    }

    [Fact]
    public void TypedEventsDispatchUnderTheirClassName()
    {
        ChatEvent seen = null;
        EventDispatcher.Instance().addEventListener(typeof(ChatEvent).FullName, eb => seen = (ChatEvent)eb);
        EventDispatcher.Instance().DispatchEvent(new ChatEvent { content = "hi" });
        Assert.Equal("hi", seen.content);
    }
}

/*
 * Event arguments carrying a command id and its data stream, plus a command and data pair.
 */
using System;

public class MessageEventArgs:EventArgs
{
	public int cmd { get; set; }

	public System.IO.MemoryStream data { get; set; }
}
public class SendMessage
{
	public int cmd { get; set; }

	public object data { get; set; }
}

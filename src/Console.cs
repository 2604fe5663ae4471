using System;
using System.Collections.Generic;

/// <summary>
/// The game's log. print and error go to the outputs added (Debug.Log, the telnet console), or to
/// standard output while none is added. SetEnabled(false) silences print; errors always go out.
/// </summary>
public static class Console
{
	private static bool enabled = true;
	private static List<Action<string>> logOutputs = new List<Action<string>>();
	private static List<Action<string>> warningOutputs = new List<Action<string>>();
	private static List<Action<string>> errorOutputs = new List<Action<string>>();

	public static void SetEnabled(bool value)
	{
		enabled = value;
	}

	public static void AddLogOutput(Action<string> output)
	{
		logOutputs.Add(output);
	}

	public static void AddWarningOutput(Action<string> output)
	{
		warningOutputs.Add(output);
	}

	public static void AddErrorOutput(Action<string> output)
	{
		errorOutputs.Add(output);
	}

	public static void print(string msg)
	{
		if (enabled)
			Write(logOutputs, msg);
	}

	public static void error(string msg)
	{
		Write(errorOutputs, msg);
	}

	private static void Write(List<Action<string>> outputs, string msg)
	{
		if (outputs.Count == 0)
			System.Console.WriteLine(msg);
		foreach (Action<string> output in outputs)
			output(msg);
	}
}

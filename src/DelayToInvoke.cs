using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that waits and then calls: StartCoroutine(DelayToInvoke.DelayToInvokeDo(action, seconds)).
/// </summary>
public static class DelayToInvoke
{
	public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		action();
	}
}

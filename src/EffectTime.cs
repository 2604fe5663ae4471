/*
 * MonoBehaviour holding two float fields, duration and timeout, with no behaviour.
 */
using UnityEngine;

public class EffectTime:UnityEngine.MonoBehaviour
{
	public float duration;

	public float timeout;
}

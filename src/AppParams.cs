/*
 * Unity component that carries one untyped param value on a GameObject.
 */
using UnityEngine;
public class AppParams : MonoBehaviour
{
	public object param;
}

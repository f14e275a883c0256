/*
 * Base MonoBehaviour declaring a generic single-argument callback delegate type.
 */
using UnityEngine;

///<summary>
///Base behavior that provides a delegate used for task callbacks
///</summary>
public class SelriRixBehavior : MonoBehaviour
{
	public delegate void Task<T> (T argument);
}

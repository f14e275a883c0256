/*
 * Stores an inspector-set marker color and size; it has no behavior of its own.
 */
using UnityEngine;

public class MarkInScene : MonoBehaviour
{
	public Color color = Color.red;
	public float size = 1.0f;
}

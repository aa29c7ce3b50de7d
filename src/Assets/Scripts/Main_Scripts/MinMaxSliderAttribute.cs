/*
 * Unity property attribute that stores a fixed float range, set once when constructed.
 */
using UnityEngine;

public class MinMaxSliderAttribute : PropertyAttribute
{
	public readonly float max;
	public readonly float min;

	public MinMaxSliderAttribute(float min_, float max_)
	{
		min = min_;
		max = max_;
	}
}

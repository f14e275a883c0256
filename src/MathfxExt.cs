/*
 * Stateless helpers for turning between angles and for clamping vectors. The radian interpolator
 * picks the shorter arc by comparing the raw difference with half a turn. The degree helpers first
 * wrap every input into the range 0 to 360 with Mathf.Repeat, so negative or multi-turn angles
 * compare correctly, and then measure or step along one chosen turning direction.
 */
using UnityEngine;

public class MathfxExt
{
	/// <summary>
	/// Interpolates between 2 angles (in radian), going the shortest way round the circle
	/// to get from start to end
	/// </summary>
	/// <returns>The interpolated angle.</returns>
	/// <param name="start">The start angle.</param>
	/// <param name="end">The end angle.</param>
	/// <param name="value">How much interpolation, or what point between start and end.</param>
	public static float ClerpRadians(float start, float end, float value)
	{
		float min = 0.0f;
		float max = Mathf.PI * 2.0f;
		float half = Mathf.Abs((max - min) / 2.0f);
		float retval = 0.0f;
		float diff = 0.0f;

		// Going up from start is shorter here: start 6.0, end 0.5 gives a difference of -5.5,
		// below -π, so diff is about (0.28 + 0.5) * value and the result climbs past 2π; it is not
		// wrapped back into 0 to 2π.
		if((end - start) < -half)
		{
			diff = ((max - start) + end) * value;
			retval = start + diff;
		}
		else if((end - start) > half)
		{
			// The mirror case: start 0.5, end 6.0 moves downward by about 0.78 * value, so the
			// result can drop below zero.
			diff = -((max - end) + start) * value;
			retval = start + diff;
		}
		else
			retval = start + (end - start) * value;

		return retval;
	}

	/// <summary>
	/// Find the distance between 2 angles (in degrees) when turning in the given direction
	/// to get from first to second
	/// </summary>
	/// <returns>A float between 0 and 360, the distance travelled in the given direction.</returns>
	/// <param name="first">The start angle.</param>
	/// <param name="second">The end angle.</param>
	/// <param name="forward">The forward direction.</param>
	public static float DirectionalAngleDelta(float first, float second, bool forward)
	{
		float wrappedFirst = Mathf.Repeat(first, 360.0f);
		float wrappedSecond = Mathf.Repeat(second, 360.0f);
		// With first 350 and second 10, the wrapped branch below gives forward 20 and backward
		// 340; equal angles are 0 apart either way.
		float forwardDelta = wrappedSecond - wrappedFirst;
		float backwardDelta = wrappedFirst == wrappedSecond ? 0.0f : wrappedFirst + 360.0f - wrappedSecond;
		if (wrappedSecond < wrappedFirst)
		{
			backwardDelta = wrappedFirst - wrappedSecond;
			forwardDelta = wrappedSecond + 360.0f - wrappedFirst;
		}
		return forward ? forwardDelta : backwardDelta;
	}

	/// <summary>
	/// The same as Mathf.MoveTowardsAngle except it takes a direction into account and it always
	/// wraps angles between 360-0.
	/// </summary>
	/// <returns>The towards angle that has been clamped to the target while moving the specified distance.</returns>
	/// <param name="current">Current.</param>
	/// <param name="target">Target.</param>
	/// <param name="maxDelta">Max delta.</param>
	/// <param name="forward">The direction if true, it does a forward move.</param>
	public static float MoveTowardsAngleDirection(float current, float target, float maxDelta, bool forward)
	{
		// Wrap the angle to 0-360
		float wrappedCurrent = Mathf.Repeat(current, 360.0f);
		float wrappedTarget = Mathf.Repeat(target, 360.0f);

		float result = wrappedCurrent;

		// Equal current and target need no move in either direction.
		if (wrappedCurrent == wrappedTarget)
			result = wrappedTarget;
		else if (forward)
		{
			// Forward angle delta, wrapped
			if (wrappedCurrent < wrappedTarget)
			{
				// The target is reached without wrapping
				if (wrappedCurrent + maxDelta >= wrappedTarget)
					result = wrappedTarget;
				else
					result = wrappedCurrent + maxDelta;
			}
			else
			{
				// The target lies past the wrap point
				if (wrappedCurrent + maxDelta < 360.0f)
					result = wrappedCurrent + maxDelta;
				else
				{
					// We need to wrap around
					float wrappedResult = Mathf.Repeat(wrappedCurrent + maxDelta, 360.0f);
					// Forward from 350 toward 10: maxDelta 15 wraps to 5, short of the target, so
					// 5 is kept; maxDelta 30 wraps to 20, which passed 10, so the result snaps to
					// 10.
					if (wrappedResult < wrappedTarget)
						result = wrappedResult;
					else
						result = wrappedTarget;
				}
			}
		}
		else
		{
			// Backward angle delta
			if (wrappedCurrent > wrappedTarget)
			{
				// The target is reached without wrapping
				if (wrappedCurrent - maxDelta <= wrappedTarget)
					result = wrappedTarget;
				else
					result = wrappedCurrent - maxDelta;
			}
			else
			{
				// The target lies past the wrap point
				if (wrappedCurrent - maxDelta >= 0.0f)
					result = wrappedCurrent - maxDelta;
				else
				{
					// We need to wrap around
					float wrappedResult = Mathf.Repeat(wrappedCurrent - maxDelta, 360.0f);
					// Backward from 10 toward 350: maxDelta 15 wraps to 355, still above 350, so
					// 355 is kept; maxDelta 30 wraps to 340, past the target, so the result snaps
					// to 350.
					if (wrappedResult > wrappedTarget)
						result = wrappedResult;
					else
						result = wrappedTarget;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Clamps the vector to within the min and max.
	/// </summary>
	/// <param name="vec">The source Vector3</param>
	/// <param name="min">The min Vector3.</param>
	/// <param name="max">The max Vector3.</param>
	public static Vector3 ClampVector(Vector3 vec, Vector3 min, Vector3 max)
	{
		// Every field is assigned below, so the struct needs no constructor call; each axis is
		// clamped on its own.
		Vector3 clamped;
		clamped.x = Mathf.Clamp(vec.x, min.x, max.x);
		clamped.y = Mathf.Clamp(vec.y, min.y, max.y);
		clamped.z = Mathf.Clamp(vec.z, min.z, max.z);
		return clamped;
	}
}

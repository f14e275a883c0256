/*
 * Static helpers that share no state except the number-format culture, which SetNumberFormatLocale
 * replaces and FormatNumber reads, so call the former before formatting numbers for a language.
 * The key/value parser walks a text with a shared offset: ReadLine hands out one line at a time,
 * StripComments cuts the comment tail, and the remainder is split into a dictionary entry.
 * RandomNonRepeatingValues fills an array with a range and relies on ShuffleArray to randomize it.
 * ComputeCurrentTermStart builds on TimeSinceEpoch, and the other members are independent
 * geometry, coroutine, text and NGUI sprite utilities.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------------------
/// <summary>
/// Utility class containing miscellaneous useful game methods and data.
/// </summary>
public class Utils
{
	// default culture is en-US
	private static CultureInfo currentCulture = new CultureInfo("en-US");

	/// <summary>
	/// Defaults used by ParseKeyValueFile when its optional delimiter arrays are null; they are
	/// shared arrays, so they must not be modified.
	/// </summary>
	private static char[] m_defaultKeyValueDelimiters = { '=' };
	private static char[] m_defaultCommentDelimiter = { '#' };

	/// <summary>
	/// Returns the worldspace point obtained by raycasting through a given 
	/// screen point from the camera and intersecting it with a plane at 
	/// a given position.
	/// </summary>
	/// <param name="screenPosition">Where the ray will be casted from.</param>
	/// <param name="pointOnPlane">A point on a plane that the ray will intersect.</param>
	/// <param name="planeNormal">Other necessary info about the plane.</param>
	/// <param name="theCamera">The camera currently rendering.</param>
	/// <returns></returns>
	public static Vector3 ScreenPositionToWorldPlane(Vector2 screenPosition, Vector3 pointOnPlane, Vector3 planeNormal, Camera theCamera)
	{
		// The raycast should start at the point on the screen being tapped.
		Vector3 raycastStartPoint = theCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, theCamera.nearClipPlane));

		// The raycast will go through the tapped point, towards the plane 
		// that the character moves along (for side scroller).
		Vector3 raycastDirection = (raycastStartPoint - theCamera.transform.position).normalized;

		// The intersection of the raycast and the character's plane gives us our target point.
		float t = Vector3.Dot(pointOnPlane - theCamera.transform.position, planeNormal) / Vector3.Dot(raycastDirection, planeNormal);

		// t is the distance along the unit ray direction from the camera to the plane. If the ray
		// is parallel to the plane, the denominator is zero and the float division yields an
		// infinite or NaN point.
		Vector3 result = theCamera.transform.position + raycastDirection * t;

		return result;
	}

	public static long TimeSinceEpoch()
	{
		// Ticks are 100 ns, so dividing by 10,000,000 gives whole seconds after the fixed tick
		// offset is subtracted; integer division drops any fraction.
		long seconds = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
		return seconds;
	}
	
	public delegate void ChildHandler(GameObject child);
	/// <summary>
	/// The root object is passed to the handler first, then its children in depth-first pre-order.
	/// With recursive false, only the root and its direct children are visited.
	/// </summary>
	public static void IterateChildren(GameObject gameObject, ChildHandler childHandler, bool recursive)
	{
		childHandler(gameObject);
		DoIterate(gameObject, childHandler, recursive);
	}

	private static void DoIterate(GameObject gameObject, ChildHandler childHandler, bool recursive)
	{
		foreach (Transform child in gameObject.transform)
		{
			childHandler(child.gameObject);
			
			if (recursive)
			{
				DoIterate(child.gameObject, childHandler, true);
			}
		}
	}

	/// <summary>
	/// Take the range of values denoted by <c>min</c> through <c>max</c>, 
	/// generate a list of integer values within that range, then select
	/// <c>valueCount</c> random integers at random and store them in a list.
	/// </summary>
	/// <returns>The new list.</returns>
	/// <param name="min">The minimum value of the range.</param>
	/// <param name="max">Max.</param>
	/// <param name="valueCount">Value count.</param>
	public static List<int> RandomNonRepeatingValues(int min, int max, int valueCount)
	{
		// max is exclusive: min=3, max=7 gives {3,4,5,6}. If max is less than min, the array size
		// is negative and the allocation throws OverflowException.
		int valueRange = max - min;

		int[] selectableValues = new int[valueRange];
		for (int i = 0; i < valueRange; i++)
		{
			selectableValues[i] = i + min;
		}
		ShuffleArray(selectableValues);

		List<int> list = new List<int>();
		// Stops at the range size, so asking for more values than exist returns every value once,
		// in shuffled order.
		for (int i = 0; i < valueCount && i < selectableValues.Length; i++)
		{
			list.Add(selectableValues[i]);
		}
		return list;
	}
	
	/// <summary>
	/// Shuffles the given array.
	/// </summary>
	/// <param name="array"></param>
	public static void ShuffleArray<T>(T[] array)
	{
		// This is a backward Fisher-Yates pass. The integer overload of Random.Range excludes its
		// upper bound, so r falls in [0, n] and each element can stay in place; the n=0 pass swaps
		// the first element with itself.
		for (int n = array.Length - 1; n >= 0; --n)
		{
			int r = UnityEngine.Random.Range(0, n + 1);
			T temp = array[n];
			array[n] = array[r];
			array[r] = temp;
		}
	}
	
	/// <summary>
	/// Encode the given string using ROT13 (http://en.wikipedia.org/wiki/ROT13).
	/// </summary>
	public static string Rot13Encode(string value)
	{
		char[] charArray = new char[value.Length];
		for (int i = 0; i < value.Length; ++i)
		{
			int charValue = value[i];
			// Letters are rotated 13 places within their own case and all other characters pass
			// through, so encoding twice restores the input. For example, 'a' (97) becomes 110
			// 'n', and 'n' is above 'm', so it goes back to 97.
			if (charValue >= (int)'a' && charValue <= (int)'z')
			{
				if (charValue > (int)'m')
				{
					charValue -= 13;
				}
				else
				{
					charValue += 13;
				}
			}
			else if (charValue >= (int)'A' && charValue <= (int)'Z')
			{
				if (charValue > (int)'M')
				{
					charValue -= 13;
				}
				else
				{
					charValue += 13;
				}
			}
			
			charArray[i] = (char)charValue;
		}

		return new String(charArray);
	}
	
	/// <summary>
	/// Sets the proper number format localization for the given language.
	/// </summary>
	public static void SetNumberFormatLocale(string language)
	{
		// Any language code not listed here, including null, falls back to en-US.
		string culture = "en-US";
		if (language == "de")
		{
			culture = "de-DE";
		}
		else if (language == "fr")
		{
			culture = "fr-FR";
		}
		else if (language == "es")
		{
			culture = "es-ES";
		}
		else if (language == "ru")
		{
			culture = "ru-RU";
		}
		else if (language == "ko")
		{
			culture = "ko-KR";
		}
		else if (language == "ja")
		{
			culture = "ja-JP";
		}

		currentCulture = new CultureInfo(culture);
	}

	/// <summary>
	/// Returns the given integer as a string, formatted with thousands
	/// separators and optionally, decimal points.
	/// </summary>
	/// <returns>Formatted number as a culture-specific string.</returns>
	/// <param name="value">Integer value.</param>
	public static string FormatNumber(long value)
	{
		string result;
		// The "#,#" format prints nothing for zero, so zero is handled separately. Otherwise
		// 1234567 gives "1,234,567" under en-US and "1.234.567" under de-DE, and negatives keep
		// their minus sign.
		if (value == 0)
		{
			result = "0";
		}
		else
		{
			result = value.ToString("#,#", currentCulture);
		}
		return result;
	}
	
	/// <summary>
	/// Returns a culture-specific string representing an integer formatted
	/// with an ordinal indicator (1st, 2nd, 3rd, 4th, etc).
	/// </summary>
	/// <returns>The ordinal number.</returns>
	/// <param name="num">Number.</param>
	public static string AddOrdinal( int num )
	{
		string result = null;
		
		// Zero and negative numbers are returned without a suffix. The suffixes are always
		// English; the culture set by SetNumberFormatLocale plays no part.
		if( num <= 0 ) 
		{
			result = num.ToString();
		}
		else
		{
			bool added = false;
			// The teens are checked first so that 11, 12, 13, 111 and 112 take "th". Otherwise the
			// last digit decides: 22 gives "22nd", 101 gives "101st" and 104 gives "104th".
			switch( num % 100 )
			{
			case 11:
			case 12:
			case 13:
			{
				result = num + "th";
				added = true;
				break;
			}
			}

			if (!added)
			{
				switch( num % 10 )
				{
				case 1:
				{
					result = num + "st";
					break;
				}
					
				case 2:
				{
					result = num + "nd";
					break;
				}
					
				case 3:
				{
					result = num + "rd";
					break;
				}
					
				default:
				{
					result = num + "th";
					break;
				}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Strips special markers used to denote a string splitting method from
	/// a message.
	/// </summary>
	/// <returns>Message without markers</returns>
	/// <param name="markedString">String with markers to be removed.</param>
	public static string StripSplitMarkers(string markedString)
	{
		string result = markedString;
		
		// Every occurrence of both marker characters is removed, not just the first or last one.
		result = result.Replace("¶", String.Empty);
		result = result.Replace("§", String.Empty);
		
		return result;
	}

	/// <summary>
	/// Draws a box around a plane.
	/// </summary>
	/// <param name="position">The position in world space.</param>
	/// <param name="normal">A vector normal to the plane.</param>
	public static void DebugDrawPlane(Vector3 position, Vector3 normal)
	{
		// pick an arbitrary, non-zero, non-parallel vector to use to create the first plane axis vector
		Vector3 right;
		// The cross product needs a vector that is not parallel to the normal, so up is used when
		// the normal points along forward. The result is scaled to the normal's length, which sets
		// the drawn size.
		if (normal.normalized != Vector3.forward)
		{
			right = Vector3.Cross(normal, Vector3.forward).normalized * normal.magnitude;
		}
		else
		{
			right = Vector3.Cross(normal, Vector3.up).normalized * normal.magnitude;
		}

		// generate spanning vectors to encompass the plane
		Vector3 topLeft = position + right;
		Vector3 bottomLeft = position - right;

		// Rotating 90 degrees about the normal gives a second in-plane axis perpendicular to the
		// first, so the four points are the corners of a square centred on the position.
		Quaternion rotation = Quaternion.AngleAxis(90f, normal);
		right = rotation * right;

		Vector3 topRight = position + right;
		Vector3 bottomRight = position - right;

		// draw spanning vectors
		Debug.DrawLine(topLeft, bottomLeft, Color.green);
		Debug.DrawLine(topRight, bottomRight, Color.green);

		// draw plane box
		Debug.DrawLine(topLeft, topRight, Color.green);
		Debug.DrawLine(topRight, bottomLeft, Color.green);
		Debug.DrawLine(bottomLeft, bottomRight, Color.green);
		Debug.DrawLine(bottomRight, topLeft, Color.green);

		// draw plane normal
		Debug.DrawRay(position, normal, Color.red);
	}

	/// <summary>
	/// Duration of transition based on a movement speed.
	/// </summary>
	/// <param name="currentPosition">Current position.</param>
	/// <param name="movementSpeed">Speed of movement in units per second.</param>
	public static float DurationFromDistance(Vector3 lastPosition, Vector3 currentPosition, float movementSpeed)
	{
		Vector3 direction = currentPosition - lastPosition;
		float distance = direction.magnitude;
		
		// Example: 10 units at 4 units per second gives 2.5 s. A zero speed gives infinity, or NaN
		// if the positions are also equal.
		float movementDuration = distance / movementSpeed;
		return movementDuration;
	}

	/// <summary>
	/// Provides an alternative to WaitForSeconds that ignores scaled
	/// time (by <c>Time.timeScale</c>).
	/// </summary>
	public static IEnumerator WaitForSecondsRealTime(float seconds)
	{
		// It must run as a coroutine and waits one frame per iteration, so it overshoots by up to
		// a frame. A zero or negative duration ends without yielding.
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + seconds)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Computes the start time of the current term of the given length. 
	/// This time is relative to and after the start time of the first term.
	/// </summary>
	/// <returns>Current term start time.</returns>
	/// <param name="firstTermStart">Start time of first term.</param>
	/// <param name="termLength">Term length.</param>
	public static long ComputeCurrentTermStart(long firstTermStart, long termLength)
	{
		long now = TimeSinceEpoch();
		long sinceStart = now - firstTermStart;
		// Integer division counts the whole terms elapsed, and termLength must be nonzero.
		// Example: first start 1000, length 300, now 1750: 750/300=2, so the current term started
		// at 1600.
		long termLengthsSinceStart = sinceStart / termLength;
		long termStart = termLength * termLengthsSinceStart + firstTermStart;
		
		return termStart;
	}

	public static void ParseKeyValueFile(string file, Dictionary<string, string> database, char[] keyValueDelimiters = null, char[] commentDelimiter = null)
	{
		if (keyValueDelimiters == null) 
		{
			keyValueDelimiters = m_defaultKeyValueDelimiters;
		}

		if (commentDelimiter == null) 
		{
			commentDelimiter = m_defaultCommentDelimiter;
		}

		string line = null;
		int offset = 0;
		// ReadLine returns null only after the text is used up, and StripComments passes null
		// through, so null ends the loop. Empty lines come back as "" and are skipped.
		do 
		{
			line = ReadLine( file, ref offset );
			line = StripComments( line, commentDelimiter );
			if (!string.IsNullOrEmpty(line))
			{
				// The split happens only at the first delimiter, so values may contain '='. Lines
				// with no delimiter are ignored, and a repeated key overwrites the earlier value.
				string[] keyAndValue = line.Split(keyValueDelimiters, 2);
				if (keyAndValue.Length > 1)
				{
					// A literal backslash-n in the text becomes a real newline. The key is trimmed
					// but the value is not, so surrounding spaces and any '\r' from CRLF line
					// endings stay in the value.
					string value = keyAndValue[1].Replace("\\n", "\n");
					database[keyAndValue[0].Trim()] = value;
				}
			}
		} while (line != null);
	}
	
	private static string ReadLine(string file, ref int offset)
	{
		string line = null;
		if (offset < file.Length)
		{
			var start = offset;
			// The line excludes the '\n', and the offset then steps past it. A final line without
			// a newline is still returned, and a trailing newline leaves the offset at the end so
			// the next call returns null.
			while (offset < file.Length && file[offset] != '\n')
			{
				offset++;
			}
			line = file.Substring( start, offset - start);
			offset++;
		}
		return line;
	}
	
	private static string StripComments(string line, char[] commentDelimiter)
	{
		string result = line;

		if (!string.IsNullOrEmpty(line))
		{
			// Everything from the first comment character onward is dropped, so that character can
			// never appear in a key or value.
			string[] strippedLine = line.Split(commentDelimiter, 2);
			result = strippedLine[0];
		}

		return result;
	}


	/// <summary>
	/// Makes a sprite fit within a certain dimension.
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="maxItemWidth"></param>
	/// <param name="maxItemHeight"></param>
	public static void FitSprite(UISprite sprite, float maxItemWidth, float maxItemHeight)
	{
		// find the ratio of the original sprite dimensions and the max width/height
		sprite.MakePixelPerfect();
		// MakePixelPerfect first restores the sprite's native size, so the check is against the
		// original dimensions. Sprites that already fit are left at native size.
		if (sprite.width > maxItemWidth || sprite.height > maxItemHeight)
		{
			float heightRatio = maxItemHeight / (float)sprite.height;
			float widthRatio = maxItemWidth / (float)sprite.width;

			// The smaller ratio makes both sides fit. Example: 400x200 into 100x100 gives a height
			// ratio of 0.5 and a width ratio of 0.25, so the sprite becomes 100x50 after truncation
			// to int.
			float maxRatio = Mathf.Min(heightRatio, widthRatio);

			sprite.width = (int)(sprite.width * maxRatio);
			sprite.height = (int)(sprite.height * maxRatio);
		}
	}
}

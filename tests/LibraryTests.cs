/*
 * Exercises engine-side helpers through xUnit facts: reverb settings read from text and copied
 * through a filter, a named-field binary buffer in plain and encrypted forms, byte storage in the
 * persistent data folder, text and number utilities, angle math, HSV conversion, natural-order
 * sorting, multi-dimensional array stepping, an object pool and layer masks. Most classes derive
 * from EngineTest, so each fact starts a fresh engine run with its own data folder. Printed output
 * is checked through Output, and time moves only when Frames steps the engine. The pool facts
 * depend on that stepping, because destroyed objects only read as gone after a frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReverbSettingsTests : EngineTest
{
	[Fact]
	public void ReadsTextWritesFilterAndResets()
	{
		AudioReverbSettings settings = new AudioReverbSettings();
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German culture uses a comma as the decimal separator, so the parse of 2.5 below only
		// passes if InitFromText reads numbers independently of the current culture. The finally
		// block restores the culture even if parsing throws.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			// Spaces around the equals sign are trimmed, text after a hash is dropped and the
			// unknown key is ignored without an error.
			settings.InitFromText("decayTime=2.5\nroom = -1000 # a comment\nunknown=3\n");
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(2.5f, settings.m_decayTime);
		Assert.Equal(-1000f, settings.m_room);

		// Writing to a real filter and reading back into a fresh settings object shows that both
		// fields survive the round trip.
		AudioReverbFilter filter = new GameObject().AddComponent<AudioReverbFilter>();
		settings.WriteToFilter(filter);
		AudioReverbSettings copy = new AudioReverbSettings();
		copy.InitFromFilter(filter);
		Assert.Equal(2.5f, copy.m_decayTime);
		Assert.Equal(-1000f, copy.m_room);

		// Reset brings the fields back to their defaults, which are decay time 1 and room 0.
		settings.Reset();
		Assert.Equal(1f, settings.m_decayTime);
		Assert.Equal(0f, settings.m_room);
	}
}

public class BinaryBufferTests : EngineTest
{
	/// <summary>
	/// Writes one field of every supported type, so plain and encrypted writers receive identical
	/// input and their outputs can be compared.
	/// </summary>
	static BinaryBufferWriter Filled(BinaryBufferWriter writer)
	{
		writer.AddField("i", -7);
		writer.AddField("f", 1.5f);
		writer.AddField("l", 1L << 40);
		writer.AddField("b", true);
		writer.AddField("s", "héllo");
		writer.AddField("d", 2.25);
		writer.AddField("d", 7); // a name under two types keeps one entry
		return writer;
	}

	static void AssertFields(BinaryBufferReader reader)
	{
		Assert.Equal(-7, reader.GetInt("i", 0));
		Assert.Equal(1.5f, reader.GetFloat("f", 0f));
		Assert.Equal(1L << 40, reader.GetLong("l", 0));
		Assert.True(reader.GetBool("b", false));
		Assert.Equal("héllo", reader.GetString("s", null));
		// The int written later under d does not change this value: the double 2.25 is still what
		// comes back.
		Assert.Equal(2.25, reader.GetDouble("d", 0));
		// Field names are sorted before the compare because the reader gives no order, and d is
		// listed only once.
		Assert.Equal(new[] { "b", "d", "f", "i", "l", "s" }, reader.GetFieldNames().OrderBy(n => n));
	}

	[Fact]
	public void EncryptedFieldsRoundTripAndHideThePlainBuffer()
	{
		byte[] plain = Filled(new BinaryBufferWriter()).Serialize();
		byte[] encrypted = Filled(new EncryptedBinaryBufferWriter()).Serialize();
		AssertFields(new BinaryBufferReader(plain));
		// The encrypted bytes differ from the plain ones, and the plain reader finds no field in
		// them. It does not throw on them.
		Assert.NotEqual(plain, encrypted);
		Assert.False(new BinaryBufferReader(encrypted).HasField("i"));
		AssertFields(new EncryptedBinaryBufferReader(encrypted));
	}

	[Fact]
	public void MissingFieldsAndForeignBuffersGiveTheDefaults()
	{
		// Eight bytes that no writer produced do not throw here. The reader logs the decode
		// failure and then returns the caller's default for every lookup.
		BinaryBufferReader reader = new BinaryBufferReader(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
		Assert.Equal(9, reader.GetInt("i", 9));
		Assert.Contains("Decoding binary buffer failed!", Output);
		// A null buffer also yields the defaults, for both the plain and the encrypted reader.
		Assert.Equal("x", new BinaryBufferReader(null).GetString("s", "x"));
		Assert.False(new EncryptedBinaryBufferReader(null).HasField("s"));
	}

	[Fact]
	public void ATableWithAnUnterminatedKeyIsAnError()
	{
		// Even the empty writer's output is at least twelve bytes long, since bytes up to index 11
		// are overwritten below.
		byte[] buffer = new BinaryBufferWriter().Serialize();
		buffer[4] = 1; // claims a field whose key runs to the end
		buffer[8] = buffer[9] = buffer[10] = buffer[11] = (byte)'k';
		// Unlike the foreign bytes above, this table makes the constructor throw, and the failure
		// is also printed with an Error prefix.
		Assert.ThrowsAny<System.Exception>(() => new BinaryBufferReader(buffer));
		Assert.Contains("Error: Decoding binary buffer failed!", Output);
	}
}

public class LocalStorageTests : EngineTest
{
	[Fact]
	public void SavesLoadsAndTellsWhetherAFileExists()
	{
		// Before anything is saved, Exists reports false and Load returns null rather than
		// throwing.
		Assert.False(LocalStorage.Exists("save.bin"));
		Assert.Null(LocalStorage.Load("save.bin"));
		LocalStorage.Save("save.bin", new byte[] { 1, 2, 3 });
		Assert.True(LocalStorage.Exists("save.bin"));
		// Files land directly in the persistent data path, which EngineTest points at a new
		// temporary folder for each test.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.bin")));
		Assert.Equal(new byte[] { 1, 2, 3 }, LocalStorage.Load("save.bin"));
	}

	[Fact]
	public void AFailedWriteIsLoggedNotThrown()
	{
		// The subfolder does not exist in the fresh data folder, so the write fails. Save reports
		// the failure in the output with the file name instead of throwing.
		LocalStorage.Save("missing-folder/save.bin", new byte[] { 1 });
		Assert.Contains("save.bin write failed", Output);
	}
}

public class UtilsTests : EngineTest
{
	[Fact]
	public void FormatsNumbersForTheLanguage()
	{
		// German grouping puts dots between thousands. The unknown code xx falls back to comma
		// grouping, keeps the minus sign and prints zero without separators.
		Utils.SetNumberFormatLocale("de");
		Assert.Equal("1.234.567", Utils.FormatNumber(1234567));
		Utils.SetNumberFormatLocale("xx");
		Assert.Equal("-1,234", Utils.FormatNumber(-1234));
		Assert.Equal("0", Utils.FormatNumber(0));
	}

	[Fact]
	public void AddsOrdinals()
	{
		// The teens 11 to 13 take th, and so does 111, while 101 takes st. Zero gets no suffix at
		// all.
		Assert.Equal(new[] { "0", "1st", "2nd", "3rd", "4th", "11th", "12th", "13th", "22nd", "101st", "111th" },
			new[] { 0, 1, 2, 3, 4, 11, 12, 13, 22, 101, 111 }.Select(Utils.AddOrdinal));
	}

	[Fact]
	public void Rot13RotatesLettersOnly()
	{
		// Digits and punctuation pass through unchanged. Applying the rotation twice returns the
		// input, because 13 plus 13 covers all 26 letters.
		Assert.Equal("Uryyb, Jbeyq! 42", Utils.Rot13Encode("Hello, World! 42"));
		Assert.Equal("Hello", Utils.Rot13Encode(Utils.Rot13Encode("Hello")));
	}

	[Fact]
	public void ParsesKeyValueText()
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		// Traced: " a = 1" gives a=1, which the final line later overwrites with 2. "b=x=y # tail"
		// splits at the first equals only, and the hash part is cut after trimming, leaving "x=y
		// ". Comment, empty and delimiter-less lines add nothing. An escaped \n becomes a real
		// newline.
		Utils.ParseKeyValueFile(" a = 1\n# whole comment\nb=x=y # tail\nno delimiter\n\nc=line\\nbreak\na=2", values);
		Assert.Equal(new Dictionary<string, string> { { "a", "2" }, { "b", "x=y " }, { "c", "line\nbreak" } }, values);

		values.Clear();
		// Here a colon separates key from value and a semicolon ends a line, so k:v yields k
		// mapped to v.
		Utils.ParseKeyValueFile("k:v;gone", values, new[] { ':' }, new[] { ';' });
		Assert.Equal("v", values["k"]);
	}

	[Fact]
	public void RandomValuesDoNotRepeatAndShuffleKeepsEveryItem()
	{
		// The range 3 to 7 excludes 7 and so holds only four values. Asking for ten returns just
		// those four, each once.
		List<int> values = Utils.RandomNonRepeatingValues(3, 7, 10);
		Assert.Equal(new[] { 3, 4, 5, 6 }, values.OrderBy(v => v));
		Assert.Equal(2, Utils.RandomNonRepeatingValues(0, 100, 2).Distinct().Count());

		int[] items = Enumerable.Range(0, 20).ToArray();
		Utils.ShuffleArray(items);
		Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(v => v));
		// Twenty items keep their original order after a shuffle with probability 1 in 20
		// factorial, so this check is effectively certain.
		Assert.NotEqual(Enumerable.Range(0, 20), items);
	}

	[Fact]
	public void FitSpriteShrinksBothSidesToFit()
	{
		UISprite sprite = new GameObject().AddComponent<UISprite>();
		sprite.width = 400;
		sprite.height = 200;
		// A 400 by 200 sprite scales by 0.25 to fit 100 by 100, giving 100 by 50.
		Utils.FitSprite(sprite, 100f, 100f);
		Assert.Equal(new[] { 100, 50 }, new[] { sprite.width, sprite.height });
		sprite.width = 50;
		sprite.height = 300;
		// A 50 by 300 sprite scales by one third. The width of 16.67 becomes 16, so sizes are
		// truncated, not rounded. Refitting a sprite that already fits leaves it unchanged.
		Utils.FitSprite(sprite, 100f, 100f);
		Assert.Equal(new[] { 16, 100 }, new[] { sprite.width, sprite.height });
		Utils.FitSprite(sprite, 100f, 100f);
		Assert.Equal(new[] { 16, 100 }, new[] { sprite.width, sprite.height });
	}

	[Fact]
	public void TermStartIsTheLastWholeTermSinceTheFirst()
	{
		long now = Utils.TimeSinceEpoch();
		Assert.InRange(now - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
		// Terms of 300 seconds starting 750 seconds ago: two whole terms (600 seconds) have
		// passed, so the current term began 750 minus 600, that is 150 seconds ago.
		long start = Utils.ComputeCurrentTermStart(now - 750, 300);
		Assert.Equal(now - 150, start);
	}

	[Fact]
	public void ScreenPointMeetsThePlane()
	{
		Camera camera = new GameObject().AddComponent<Camera>();
		camera.transform.position = new Vector3(0f, 10f, 0f);
		// A 90 degree pitch makes the camera look straight down from 10 units up, so the ray
		// through the screen centre meets the y=0 plane at the origin.
		camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		Vector3 point = Utils.ScreenPositionToWorldPlane(new Vector2(Screen.width / 2f, Screen.height / 2f), Vector3.zero, Vector3.up, camera);
		Assert.True((point - Vector3.zero).magnitude < 1e-3f);
	}

	[Fact]
	public void IteratesChildrenDepthFirst()
	{
		GameObject root = new GameObject("root");
		GameObject a = new GameObject("a");
		GameObject a1 = new GameObject("a1");
		GameObject b = new GameObject("b");
		a.transform.parent = root.transform;
		a1.transform.parent = a.transform;
		b.transform.parent = root.transform;
		List<string> names = new List<string>();
		// The walk is depth-first pre-order, with the root first. With false it stops at direct
		// children and skips a1.
		Utils.IterateChildren(root, go => names.Add(go.name), true);
		Assert.Equal(new[] { "root", "a", "a1", "b" }, names);
		names.Clear();
		Utils.IterateChildren(root, go => names.Add(go.name), false);
		Assert.Equal(new[] { "root", "a", "b" }, names);
	}

	[Fact]
	public void DurationStripsAndRealTimeWait()
	{
		// The distance is 10, from the 6-8-10 triangle, and at speed 4 that takes 2.5 seconds.
		Assert.Equal(2.5f, Utils.DurationFromDistance(Vector3.zero, new Vector3(6f, 8f, 0f), 4f));
		Assert.Equal("ab", Utils.StripSplitMarkers("¶a§b¶"));

		Waiter waiter = new GameObject().AddComponent<Waiter>();
		// A time scale of zero freezes scaled time, so the one-second wait can only finish by
		// counting real time. The assertions show it ends between the 59th and 61st frame.
		Time.timeScale = 0f;
		waiter.StartCoroutine(waiter.Wait());
		Frames(59);
		Assert.False(waiter.done);
		Frames(2);
		Assert.True(waiter.done);
	}

	class Waiter : MonoBehaviour
	{
		public bool done;

		public IEnumerator Wait()
		{
			yield return Utils.WaitForSecondsRealTime(1f);
			done = true;
		}
	}
}

public class MathfxExtTests
{
	[Fact]
	public void ClerpTakesTheShortWayRound()
	{
		// Between 1 and 2 no wrap is involved, so halfway is simply 1.5.
		Assert.Equal(1.5f, MathfxExt.ClerpRadians(1f, 2f, 0.5f), 4);
		// From 6 to 0.5 the short way crosses 2π: the gap is 2π−6+0.5≈0.783, so halfway is about
		// 6.39. The result is not wrapped back into 0..2π, and the reverse case gives about 0.108.
		Assert.Equal(6f + (2f * Mathf.PI - 6f + 0.5f) / 2f, MathfxExt.ClerpRadians(6f, 0.5f, 0.5f), 4);
		Assert.Equal(0.5f - (2f * Mathf.PI - 6f + 0.5f) / 2f, MathfxExt.ClerpRadians(0.5f, 6f, 0.5f), 4);
	}

	[Fact]
	public void DirectionalDeltaMeasuresTheChosenWay()
	{
		// True measures the increasing direction, so 350 to 10 is 20 degrees. False measures
		// decreasing, giving 340. Inputs outside 0..360 are reduced first: −10 becomes 350 and 710
		// becomes 350.
		Assert.Equal(20f, MathfxExt.DirectionalAngleDelta(350f, 10f, true), 3);
		Assert.Equal(340f, MathfxExt.DirectionalAngleDelta(350f, 10f, false), 3);
		Assert.Equal(340f, MathfxExt.DirectionalAngleDelta(10f, -10f, true), 3);
		Assert.Equal(20f, MathfxExt.DirectionalAngleDelta(10f, 710f, false), 3);
	}

	[Fact]
	public void EqualAnglesAreNoDistanceApartAndNeedNoMove()
	{
		// 390 reduces to 30, so both directions report 0 rather than a full turn, and no move
		// happens.
		Assert.Equal(0f, MathfxExt.DirectionalAngleDelta(30f, 390f, true));
		Assert.Equal(0f, MathfxExt.DirectionalAngleDelta(30f, 390f, false));
		Assert.Equal(30f, MathfxExt.MoveTowardsAngleDirection(30f, 390f, 10f, true));
		Assert.Equal(30f, MathfxExt.MoveTowardsAngleDirection(30f, 390f, 10f, false));
	}

	[Fact]
	public void MovesTowardsInTheChosenDirection()
	{
		Assert.Equal(30f, MathfxExt.MoveTowardsAngleDirection(10f, 50f, 20f, true), 3);
		Assert.Equal(50f, MathfxExt.MoveTowardsAngleDirection(10f, 50f, 60f, true), 3);
		// From 350 forward by 15 is 365, which wraps to 5. A step larger than the remaining gap
		// stops exactly on the target instead of overshooting.
		Assert.Equal(5f, MathfxExt.MoveTowardsAngleDirection(350f, 10f, 15f, true), 3);
		Assert.Equal(10f, MathfxExt.MoveTowardsAngleDirection(350f, 10f, 30f, true), 3);
		Assert.Equal(350f, MathfxExt.MoveTowardsAngleDirection(10f, 50f, 20f, false), 3);
		// Moving backwards from 10 by 15 passes below zero and wraps to 355. Landing exactly on
		// zero is reported as 0, not 360.
		Assert.Equal(355f, MathfxExt.MoveTowardsAngleDirection(10f, 350f, 15f, false), 3);
		Assert.Equal(350f, MathfxExt.MoveTowardsAngleDirection(10f, 350f, 30f, false), 3);
		Assert.Equal(0f, MathfxExt.MoveTowardsAngleDirection(90f, 270f, 90f, false), 3);
		Assert.Equal(0f, MathfxExt.MoveTowardsAngleDirection(10f, 350f, 10f, false), 3);
		Assert.Equal(30f, MathfxExt.MoveTowardsAngleDirection(50f, 10f, 20f, false), 3);
	}

	[Fact]
	public void ClampsEachAxis()
	{
		// Each axis is clamped separately against the matching components of the bounds.
		Vector3 clamped = MathfxExt.ClampVector(new Vector3(-5f, 0.5f, 9f), Vector3.zero, new Vector3(1f, 1f, 1f));
		Assert.Equal(new Vector3(0f, 0.5f, 1f), clamped);
	}
}

public class HSVColorTests
{
	[Fact]
	public void ConvertsBothWays()
	{
		// A hue of 30 degrees at full saturation and value lies halfway from red to yellow, hence
		// the channels 1, 0.5 and 0.
		Color orange = HSVColor.ColorFromHSV(30f, 1f, 1f);
		Assert.Equal(1f, orange.r, 4);
		Assert.Equal(0.5f, orange.g, 4);
		Assert.Equal(0f, orange.b, 4);
		float h, s, v;
		HSVColor.ColorToHSV(orange, out h, out s, out v);
		Assert.Equal(30f, h, 3);
		Assert.Equal(1f, s, 4);
		Assert.Equal(1f, v, 4);

		// The round trip over hues 0 to 350 uses an extra alpha argument of 0.3. The hue comes
		// back within two decimals.
		for (float hue = 0f; hue < 360f; hue += 50f) {
			HSVColor.ColorToHSV(HSVColor.ColorFromHSV(hue, 0.5f, 0.8f, 0.3f), out h, out s, out v);
			Assert.Equal(hue, h, 2);
		}
	}

	[Fact]
	public void GreysAndBlackHaveNoHue()
	{
		float h, s, v;
		HSVColor.ColorToHSV(new Color(0.4f, 0.4f, 0.4f), out h, out s, out v);
		// A grey has no defined hue, which is reported as −1 with saturation 0 and value equal to
		// the channel level. Black gives −1, 0, 0 as well.
		Assert.Equal(new[] { -1f, 0f, 0.4f }, new[] { h, s, v });
		HSVColor.ColorToHSV(new Color(0f, 0f, 0f), out h, out s, out v);
		Assert.Equal(new[] { -1f, 0f, 0f }, new[] { h, s, v });
		// At zero saturation the hue is ignored, and every channel equals the value.
		Assert.Equal(0.7f, HSVColor.ColorFromHSV(200f, 0f, 0.7f).b);
	}
}

public class AlphanumComparatorTests
{
	[Fact]
	public void SortsNumbersByValue()
	{
		string[] names = { "file10", "file2", "file12345678901", "file1b", "file\u0663", "file1", "a", "file1a" };
		System.Array.Sort(names, new AlphanumComparator.AlphanumComparator());
		Assert.Equal(new[] { "a", "file1", "file1a", "file1b", "file2", "file\u0663", "file10", "file12345678901" }, names);
		// A null argument makes the comparer report equality rather than throw.
		Assert.Equal(0, new AlphanumComparator.AlphanumComparator().Compare(null, "x"));
	}
}

public class ArrayTraverseTests
{
	[Fact]
	public void StepsLikeAnOdometer()
	{
		// Position starts at all zeros before any Step. The first index turns fastest, and Step
		// returns false once the last position has been passed.
		System.ArrayExtensions.ArrayTraverse walk = new System.ArrayExtensions.ArrayTraverse(new int[2, 3]);
		List<string> positions = new List<string> { string.Join(",", walk.Position) };
		while (walk.Step())
			positions.Add(string.Join(",", walk.Position));
		Assert.Equal(new[] { "0,0", "1,0", "0,1", "1,1", "0,2", "1,2" }, positions);
		// A zero-length array has no next position, so the first Step already fails.
		Assert.False(new System.ArrayExtensions.ArrayTraverse(new int[0]).Step());
	}
}

public class ObjectPoolTests : EngineTest
{
	ObjectPool NewPool(int maxAllocations, int maxPoolSize)
	{
		ObjectPool pool = new GameObject("pool").AddComponent<ObjectPool>();
		pool.maxAllocationsPerType = maxAllocations;
		pool.maxPoolSizePerType = maxPoolSize;
		return pool;
	}

	[Fact]
	public void ReusesReturnedInstances()
	{
		ObjectPool pool = NewPool(-1, -1);
		GameObject prefab = EngineHost.Prefab(new GameObject("Bullet"));
		prefab.AddComponent<PoolListener>();
		// The instance keeps the prefab's name without a clone suffix, and it gets the
		// PoolAllocate message when first created.
		GameObject first = pool.PoolInstantiate(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
		Assert.Equal("Bullet", first.name);
		Assert.Equal(new Vector3(1f, 2f, 3f), first.transform.position);
		Assert.Equal(new[] { "PoolAllocate" }, first.GetComponent<PoolListener>().calls);

		// Returning an instance only deactivates it and counts it as idle in the pool.
		pool.PoolDestroy(first);
		Assert.False(first.activeSelf);
		Assert.Equal(1, pool.GetInstanceCount(prefab));
		GameObject second = pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity);
		Assert.Same(first, second);
		Assert.True(second.activeSelf);
		// Reuse hands back the same object with no second PoolAllocate: a returned instance gets
		// PoolDestroy, and a reused one gets PoolReset.
		Assert.Equal(new[] { "PoolAllocate", "PoolDestroy", "PoolReset" }, second.GetComponent<PoolListener>().calls);
	}

	[Fact]
	public void LimitsAllocationsAndPoolSize()
	{
		ObjectPool pool = NewPool(2, 1);
		GameObject prefab = EngineHost.Prefab(new GameObject("Enemy"));
		GameObject a = pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity);
		GameObject b = pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity);
		// With at most two allocations, a third request returns null.
		Assert.Null(pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity));
		pool.PoolDestroy(a);
		// The pool keeps at most one idle instance, so the second return is truly destroyed. That
		// shows after one frame, when a destroyed object converts to false.
		pool.PoolDestroy(b);
		Frames(1);
		Assert.Equal(1, pool.GetInstanceCount(prefab));
		Assert.True(a);
		Assert.False(b);
		Assert.Same(a, pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void PreloadsFlushesAndDestroysStrangers()
	{
		ObjectPool pool = NewPool(-1, -1);
		// The component type is given by name and added to every newly allocated instance,
		// including preloaded ones.
		pool.insertOnAllocationType = "PoolListener";
		GameObject prefab = EngineHost.Prefab(new GameObject("Coin"));
		pool.PoolPreload(prefab);
		Assert.Equal(1, pool.GetInstanceCount(prefab));
		GameObject coin = pool.PoolInstantiate(prefab, Vector3.zero, Quaternion.identity);
		Assert.NotNull(coin.GetComponent<PoolListener>());

		GameObject stranger = new GameObject("Stranger");
		// An object the pool never created is destroyed rather than pooled.
		pool.PoolDestroy(stranger);
		pool.PoolDestroy(coin, 0.5f);
		// Flushing empties the idle count. The coin survives because its return is still pending,
		// and about half a second of frames later it has been destroyed.
		pool.FlushPool();
		Frames(1);
		Assert.False(stranger);
		Assert.True(coin);
		Assert.Equal(0, pool.GetInstanceCount(prefab));
		Frames(30);
		Assert.False(coin);
	}
}

/// <summary>
/// Records the pool's messages in order. The handlers are private and reached by name, so their
/// names must match the messages the pool sends.
/// </summary>
public class PoolListener : MonoBehaviour
{
	public List<string> calls = new List<string>();

	void PoolAllocate(ObjectPool pool) { calls.Add("PoolAllocate"); }
	void PoolReset() { calls.Add("PoolReset"); }
	void PoolDestroy() { calls.Add("PoolDestroy"); }
}

public class ConstantsTests
{
	[Fact]
	public void MakesLayerMasks()
	{
		// No layers give an empty mask. The two layers passed separately set bits 256 and 512, and
		// a combined layer value is accepted too, giving 513.
		Assert.Equal(0, Constants.MakeLayerMask());
		Assert.Equal(512 | 256, Constants.MakeLayerMask(Constants.Layers.TriggerTouch, Constants.Layers.GUI));
		Assert.Equal(513, Constants.MakeLayerMask(Constants.Layers.Default | Constants.Layers.TriggerTouch));
	}
}

/*
 * Plays the ufo example through its text commands, which step frames, press or release at a screen
 * point and force hits between named objects. The facts check the ufo's flight and turning, an
 * optional direction indicator, coin spawning and scoring, monsters that chase the ufo, and the
 * restart after a monster hit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// The Ufo game as the example builds and plays it.
public class UfoTests : GameTest
{
	public UfoTests() : base("ufo") { }

	/// <summary>
	/// The ufo is looked up by name on every use rather than stored.
	/// </summary>
	static Transform Ufo { get { return Game.Find("Ufo").transform; } }

	[Fact]
	public void TheUfoFliesAndTurnsWhileATouchIsHeld()
	{
		Do("frames 60");
		Assert.Equal(new Vector3(0f, 1f, 6f), Ufo.position);
		Do("press 640 360", "frames 31");
		Vector3 held = Ufo.position;
		Assert.Equal(90f, Ufo.eulerAngles.y, 2);
		// While held, the ufo turns 3 degrees per frame (30 degrees over 10 frames) and does not
		// move.
		Do("frames 10");
		Assert.Equal(held, Ufo.position);
		Assert.Equal(120f, Ufo.eulerAngles.y, 2);
		// After release it keeps its heading and covers 1.1 units in 11 frames along 120 degrees.
		Do("release", "frames 11");
		Assert.Equal(120f, Ufo.eulerAngles.y, 2);
		Vector3 moved = Ufo.position - held;
		Assert.Equal(1.1f, moved.magnitude, 2);
		Assert.Equal(120f, Mathf.Atan2(moved.x, moved.z) * Mathf.Rad2Deg, 1);
	}

	[Fact]
	public void ADirectionIndicatorStepsWhileHeldAndTheUfoTakesItsHeadingOnRelease()
	{
		Do("frames 1");
		UfoPlayer player = Ufo.GetComponent<UfoPlayer>();
		GameObject arrow = new GameObject("Arrow");
		player.directionIndicator = arrow;
		player.rotationIncrementTime = 0.25f;
		player.rotationSpeed = 45f;
		player.toggleDirection = true;
		// With an indicator set, the arrow turns in 45 degree steps every quarter second while the
		// ufo keeps its heading and keeps moving.
		Do("press 640 360", "frames 31");
		Assert.Equal(0f, Ufo.eulerAngles.y, 2);
		Assert.Equal(new Vector3(0f, 1f, 3.2f), Ufo.position);
		Assert.Equal(315f - 45f, arrow.transform.eulerAngles.y, 2);
		Do("release", "frames 1");
		// On release the ufo takes the arrow's heading. A one-frame tap changes nothing.
		Assert.Equal(270f, Ufo.eulerAngles.y, 2);
		Do("press 640 360", "frames 1", "release", "frames 1");
		Assert.Equal(270f, Ufo.eulerAngles.y, 2);
	}

	[Fact]
	public void CollectiblesAppearAndScore()
	{
		Do("frames 180");
		Assert.Equal(0, Count("Coin(Clone)"));
		// No coin exists after 180 frames, and one appears within the next 3, placed inside x
		// −20..20 and z −15..10.
		Do("frames 3");
		Vector3 coin = Game.Find("Coin(Clone)").transform.position;
		Assert.InRange(coin.x, -20f, 20f);
		Assert.InRange(coin.z, -15f, 10f);
		Do("hit Ufo Coin(Clone)", "frames 1");
		Assert.Equal(0, Count("Coin(Clone)"));
		Assert.Equal("1", Game.Find("Score").GetComponent<UILabel>().text);
	}

	[Fact]
	public void MonstersHuntTheUfoAndRestartTheLevel()
	{
		Do("frames 125");
		Transform monster = Game.Find("Monster(Clone)").transform;
		Vector3 toUfo = Ufo.position - monster.position;
		// A monster has spawned by frame 125 and faces the ufo to within 11 degrees.
		Assert.InRange(Mathf.DeltaAngle(Mathf.Atan2(toUfo.x, toUfo.z) * Mathf.Rad2Deg, monster.eulerAngles.y), -11f, 11f);

		// A monster touching a coin removes the coin, and touching the floor removes the monster
		// itself.
		Do("frames 60", "hit Monster(Clone) Coin(Clone)", "frames 1");
		Assert.Equal(0, Count("Coin(Clone)"));
		Assert.Equal(1, Count("Monster(Clone)"));
		Do("hit Monster(Clone) Floor", "frames 1");
		Assert.Equal(0, Count("Monster(Clone)"));

		// A monster hit resets the score to 0, clears the monsters and puts the ufo back at its
		// start point. A later floor hit does not move it, and no exceptions occur.
		Do("frames 300", "hit Ufo Coin(Clone)", "frames 1", "hit Ufo Monster(Clone)", "frames 2");
		Assert.Equal("0", Game.Find("Score").GetComponent<UILabel>().text);
		Assert.Equal(0, Count("Monster(Clone)"));
		Assert.Equal(new Vector3(0f, 1f, 0.1f), Ufo.position);
		Do("hit Ufo Floor", "frames 2");
		Assert.Equal(new Vector3(0f, 1f, 0.1f), Ufo.position);
		Assert.Empty(EngineHost.exceptions);
	}
}

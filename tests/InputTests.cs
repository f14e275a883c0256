/*
 * Drives touch handling on a small scene: a main camera 10 units back on z, two spheres of radius
 * 1 on layers 9 and 0, and a TouchInput object. Presses go through EngineHost at a target's
 * projected screen point, and TouchReceiver records the messages the touched object receives. The
 * Logger tests check its user filter and that errors throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TouchInputTests : EngineTest
{
	TouchReceiver target;
	TouchReceiver background;

	public TouchInputTests()
	{
		Scene(() => {
			GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 0f, -10f);
			target = Target("target", 9, new Vector3(0f, 0f, 0f));
			// The camera faces +z with no rotation, so target projects to the screen centre, (640,
			// 360). Background at x 5 gives 5 / (10 × tan 30° × 1280/720), about 0.49, or about x
			// 952.
			background = Target("background", 0, new Vector3(5f, 0f, 0f));
			new GameObject("Input").AddComponent<TouchInput>();
		});
	}

	static TouchReceiver Target(string name, int layer, Vector3 position)
	{
		// Physics.Raycast tests the layer against 1 << layer, so layer 9 is mask bit 512 and layer
		// 0 is bit 1.
		GameObject go = new GameObject(name) { layer = layer };
		go.transform.position = position;
		go.AddComponent<SphereCollider>().radius = 1f;
		return go.AddComponent<TouchReceiver>();
	}

	static Vector3 ScreenPointOf(TouchReceiver receiver)
	{
		return Camera.main.WorldToScreenPoint(receiver.transform.position);
	}

	[Fact]
	public void ATouchedObjectGetsDragAndClick()
	{
		Vector3 point = ScreenPointOf(target);
		EngineHost.Press(point.x, point.y);
		// A press held still for two frames is Stationary.
		Frames(2);
		Assert.Equal(TouchPhase.Stationary, Singleton<TouchInput>.Instance.GetFirstGameRegionTouch().phase);
		EngineHost.Press(point.x + 10f, point.y);
		Frames(1);
		EngineHost.Release();
		Frames(1);
		Assert.True(Singleton<TouchInput>.Instance.ClickTriggered());
		// A 10-pixel move then a release gives the drag messages and then a click, and
		// ClickTriggered is true in the release frame. One frame later no touch is left.
		Assert.Equal(new[] { "DragStart", "Drag", "DragEnd", "Click" }, target.calls);
		Frames(1);
		Assert.Null(Singleton<TouchInput>.Instance.GetFirstGameRegionTouch());
	}

	[Fact]
	public void TheBackgroundAndALongDragGetNoClick()
	{
		Vector3 point = ScreenPointOf(background);
		EngineHost.Press(point.x, point.y);
		Frames(1);
		EngineHost.Release();
		Frames(1);
		Assert.Empty(background.calls);
		// The layer-0 object gets no messages; the hit is only printed.
		Assert.Contains("Hit background: background", Output);

		point = ScreenPointOf(target);
		EngineHost.Press(point.x, point.y);
		Frames(1);
		// A 300-pixel drag still sends the drag messages but no click.
		EngineHost.Press(point.x + 300f, point.y);
		Frames(1);
		EngineHost.Release();
		Frames(1);
		Assert.False(Singleton<TouchInput>.Instance.ClickTriggered());
		Assert.Equal(new[] { "DragStart", "Drag", "DragEnd" }, target.calls);
	}
}

public class TouchReceiver : MonoBehaviour
{
	public List<string> calls = new List<string>();

	/// <summary>
	/// TouchInput calls these by name: drags pass the TouchRecord, a click passes the Collider hit.
	/// </summary>
	void DragStart(TouchInput.TouchRecord touch) { calls.Add("DragStart"); }
	void Drag(TouchInput.TouchRecord touch) { calls.Add("Drag"); }
	void DragEnd(TouchInput.TouchRecord touch) { calls.Add("DragEnd"); }
	void Click(Collider collider) { calls.Add("Click"); }
}

public class LoggerTests : EngineTest
{
	public override void Dispose()
	{
		// logUser is static, so it is reset for the tests that follow.
		Logger.logUser = Logger.User.NonUser;
		base.Dispose();
	}

	[Fact]
	public void TheFilterLetsThroughTheChosenUser()
	{
		// Only messages for the chosen user print, and plain Log prints nothing. With All, any
		// user's message prints; with None, nothing prints, not even Error.
		Logger.logUser = Logger.User.Jalrano;
		Logger.UserLog(Logger.User.Zentetix, "for Zentetix");
		Logger.UserLog(Logger.User.Jalrano, "for Jalrano");
		Logger.Log("for anyone");
		Logger.logUser = Logger.User.All;
		Logger.UserLog(Logger.User.Zentetix, "everyone's");
		Logger.logUser = Logger.User.None;
		Logger.UserLog(Logger.User.None, "nobody's");
		Logger.Error("nobody's error");
		Assert.Equal("for Jalrano\neveryone's\n", Output.Replace("\r", ""));
	}

	[Fact]
	public void ErrorsAndFailedAssertsThrowWhilePlaying()
	{
		Logger.Assert(true, "holds");
		Assert.ThrowsAny<System.Exception>(() => Logger.Assert(false, "broken"));
		Assert.ThrowsAny<System.Exception>(() => Logger.Error("failed"));
		// Both the failed assert and the error print with the "Error: " prefix that Debug.LogError
		// writes, and carriage returns are stripped before comparing.
		Assert.Equal("Error: broken\nError: failed\n", Output.Replace("\r", ""));
	}
}

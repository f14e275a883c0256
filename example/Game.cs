/*
 * Turns each text command into an EngineHost call or a message to a named scene object, and prints
 * what a player would see. Start registers and loads one of the two scenes and keeps the ship's
 * object name for Show. Run picks a command by its first word and its word count. Exceptions from
 * parsing, finding or the engine are printed, and reading goes on. Find serves send, hit and Show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// The host's part: registers the game's scene as level 0, loads it, and turns each command
/// into what the engine would do: frames, the player's input, UI messages and physics contacts.
public class Game
{
	public const string Help =
		"  frames N            run N frames of 1/60 s\n" +
		"  press X Y | release the mouse's first button at a screen point, held until released\n" +
		"  key escape          the back key, for one frame\n" +
		"  send NAME MESSAGE   NAME receives MESSAGE, as a UI button wired to it sends it\n" +
		"  hit NAME OTHER      NAME's scripts receive OnTriggerEnter with OTHER's collider\n" +
		"  show                the active screens, labels, ship, collectibles and enemies\n" +
		"  (NAME#N is the N-th object of that name)";

	readonly string shipName;

	Game(string shipName) { this.shipName = shipName; }

	public static Game Start(string name)
	{
		// The cast gives the conditional a delegate type; any name but "cyber" builds the Ufo
		// scene.
		EngineHost.RegisterLevel(0, name == "cyber" ? (Action)CyberScene.Build : UfoScene.Build);
		EngineHost.LoadLevel(0);
		return new Game(name == "cyber" ? "Ship" : "Ufo");
	}

	public void Run(string line)
	{
		// Empty entries are dropped, so extra spaces are harmless; a blank line returns before it
		// is echoed.
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		Console.WriteLine("> " + line.Trim());
		try {
			// The key joins word and count, so "frames 30" matches "frames/2" and a wrong count
			// falls through to the help text.
			switch (words[0] + "/" + words.Length) {
				case "frames/2":
					// N of zero or below runs no frame; a non-number throws and is printed below.
					for (int i = int.Parse(words[1]); i > 0; i--)
						EngineHost.Step();
					return;
				case "press/3":
					EngineHost.Press(Number(words[1]), Number(words[2]));
					return;
				case "release/1":
					EngineHost.Release();
					return;
				case "key/2":
					// Any key but escape breaks out to the help text.
					if (words[1] == "escape") {
						EngineHost.PressKey(KeyCode.Escape);
						return;
					}
					break;
				case "send/3":
					Find(words[1]).SendMessage(words[2], null, SendMessageOptions.RequireReceiver);
					return;
				case "hit/3":
					// The second object's Collider is passed as the argument; a target with no
					// OnTriggerEnter is ignored.
					Find(words[1]).SendMessage("OnTriggerEnter", Find(words[2]).GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
					return;
				case "show/1":
					Show();
					return;
			}
			Console.WriteLine("unknown command; the commands are:\n" + Help);
		} catch (Exception e) {
			Console.WriteLine("Error: " + e.Message);
		}
	}

	/// <summary>
	/// Invariant culture, so "1.5" parses the same on any machine.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// The scene object of that name; NAME#N is the N-th of that name.
	public static GameObject Find(string name)
	{
		string[] parts = name.Split('#');
		// "Spawn#3" skips two matches and takes the third. "#0" gives -1, and Skip with a negative
		// count skips none, so it finds the first. A non-number after # throws.
		int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
		GameObject found = EngineHost.SceneObjects().Where(o => o.name == parts[0]).Skip(index).FirstOrDefault();
		if (found == null)
			throw new ArgumentException("no object named " + name + " in the scene");
		return found;
	}

	/// What a player would see.
	void Show()
	{
		// Only objects active in the hierarchy count as seen.
		List<GameObject> visible = EngineHost.SceneObjects().Where(o => o.activeInHierarchy).ToList();
		// Screens are matched by the name suffix "Screen", as in "TitleScreen".
		Console.WriteLine("screens: " + string.Join(", ", visible.Where(o => o.name.EndsWith("Screen")).Select(o => o.name)));
		Console.WriteLine("labels: " + string.Join(", ", visible.Select(o => o.GetComponent<UILabel>()).Where(l => l && l.enabled)
			.Select(l => l.name + " \"" + l.text + "\"")));
		Transform ship = Find(shipName).transform;
		Console.WriteLine(shipName.ToLowerInvariant() + ": " + ship.position + " heading " + Math.Round(ship.eulerAngles.y));
		List<string> collectibles = new List<string>();
		// Health-tagged objects are grouped by name and numbered from 1 within each name.
		foreach (IGrouping<string, GameObject> group in visible.Where(o => o.tag == "Health").GroupBy(o => o.name)) {
			int n = 0;
			foreach (GameObject item in group) {
				// The first active child names the collectible's state.
				Transform lit = item.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf);
				collectibles.Add(item.name + "#" + ++n + (lit != null ? " " + lit.name : ""));
			}
		}
		Console.WriteLine("collectibles: " + string.Join(", ", collectibles));
		Console.WriteLine("enemies: " + visible.Count(o => o.tag == "Monster"));
	}
}

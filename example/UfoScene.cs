/*
 * Builds the Ufo level with the same helpers: input, a tagged floor, the player sphere, a manager
 * given the player, a score label and a coin prefab, one monster spawner, and the follow camera.
 */
using UnityEngine;
using static SceneKit;

/// The Ufo game's scene, built from the project's own components with plain values.
public static class UfoScene
{
	public static void Build()
	{
		Object("Input").AddComponent<TouchInput>();
		Object("Floor", tag: "Floor").AddComponent<Collider>();

		GameObject ufo = Object("Ufo", y: 1f, tag: "Player");
		Sphere(ufo, 0.5f);
		UfoPlayer player = ufo.AddComponent<UfoPlayer>();
		player.speed = 10f;
		player.rotationSpeed = 3f;

		// Here the manager gets the player's GameObject, not its script.
		UfoManager manager = Object("UfoManager").AddComponent<UfoManager>();
		manager.player = ufo;
		// The label's parent is a plain root object, so the label stays on the default layer.
		manager.scoreLabel = Label("Score", Object("HUD"), "0");
		// Tagged "Health", so Game.Show lists coins as collectibles.
		manager.collectible = Prefab("Coin", "Health");
		Sphere(manager.collectible, 0.5f);
		manager.collectibleTimer = 3f;

		GameObject monster = Prefab("Monster", "Monster");
		Sphere(monster, 0.5f);
		UfoEnemy enemy = monster.AddComponent<UfoEnemy>();
		enemy.lowSpeed = 4f;
		enemy.highSpeed = 8f;
		enemy.angleVariation = 10f;
		// A single spawner at z 20; unlike the Cyber spawners, it is given no manager.
		ObjectSpawner spawner = Object("MonsterSpawner", y: 1f, z: 20f).AddComponent<ObjectSpawner>();
		spawner.spawnedObjects = new[] { monster };
		spawner.delayTime = 2f;
		spawner.timeBetween = 4f;

		// Ten units behind and five above the Ufo's start.
		MainCamera(0f, 6f, -10f, ufo.transform);
	}
}

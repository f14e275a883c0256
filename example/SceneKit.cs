using UnityEngine;

/// Small helpers for building a scene in code as the scene file would hold it.
public static class SceneKit
{
	public const int GuiLayer = 8;

	public static GameObject Object(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f, string tag = "Untagged")
	{
		GameObject go = new GameObject(name) { tag = tag };
		go.transform.position = new Vector3(x, y, z);
		if (parent != null) {
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject Prefab(string name, string tag = "Untagged")
	{
		return EngineHost.Prefab(Object(name, tag: tag));
	}

	/// An effect prefab that vanishes after its lifetime.
	public static GameObject Effect(string name, float lifeTime)
	{
		GameObject effect = Prefab(name);
		effect.AddComponent<DieAfterTime>().lifeTime = lifeTime;
		return effect;
	}

	/// A sound made of one blank clip of half a second.
	public static AudioSet Sound(string name)
	{
		return new AudioSet { m_clips = new[] { AudioClip.Create(name, 22050, 1, 44100, false) } };
	}

	public static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = Object(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static SphereCollider Sphere(GameObject go, float radius)
	{
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		return sphere;
	}

	public static Camera MainCamera(float x, float y, float z, Transform target)
	{
		GameObject go = Object("MainCamera", x: x, y: y, z: z, tag: "MainCamera");
		Camera camera = go.AddComponent<Camera>();
		CameraFollowPlayer follow = go.AddComponent<CameraFollowPlayer>();
		follow.target = target;
		follow.rotationSmoothTimeMin = 0.1f;
		follow.rotationSmoothTimeMax = 0.5f;
		go.transform.LookAt(target);
		return camera;
	}
}

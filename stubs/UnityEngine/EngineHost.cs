/*
 * Stand-in for what the Unity player does for the host: it steps frames (Start, Update, coroutines,
 * LateUpdate, audio time, then the end of the frame with screenshots, destruction and a pending
 * level load), feeds input, builds registered levels, keeps prefabs out of the scene (they get no
 * Awake or Update and FindObjectOfType does not see them) and makes copies with Instantiate.
 * Exceptions thrown by scripts are printed and kept, and the frame goes on, as in the engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		static bool loading;
		internal static int loadedLevel = -1;
		internal static int? pendingLevel;
		internal static readonly List<string> screenshots = new List<string>();

		/// Where Application.persistentDataPath points.
		public static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "persistent-data");

		/// The exceptions that scripts threw, in order.
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void RegisterLevel(int index, Action builder) { levels[index] = builder; }

		/// Destroys the scene and builds the level now; its objects wake once all are built.
		public static void LoadLevel(int index)
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
				DestroyNow(go);
			loadedLevel = index;
			loading = true;
			try {
				levels[index]();
			} finally {
				loading = false;
			}
			foreach (GameObject go in objects.Where(o => o.transform.parent == null && InScene(o) && o.activeSelf).ToList())
				Propagate(go, true);
		}

		/// Marks an object and its children as a prefab: an asset, not part of the scene.
		public static GameObject Prefab(GameObject go)
		{
			go.isPrefab = true;
			return go;
		}

		/// The objects of the scene, in the order they were made.
		public static IEnumerable<GameObject> SceneObjects() { return objects.Where(InScene).ToList(); }

		public static void Press(float x, float y)
		{
			Input.held[0] = true;
			Input.mousePosition = new Vector3(x, y, 0f);
		}

		public static void Release() { Input.held[0] = false; }

		/// The key is down during the next frame.
		public static void PressKey(KeyCode key) { Input.keysPressed.Add(key); }

		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Input.BeginFrame();

			List<MonoBehaviour> scripts = SceneComponents().OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour script in scripts) {
				if (Runs(script) && !script.started) {
					script.started = true;
					Call(script, "Start");
				}
			}
			foreach (MonoBehaviour script in scripts)
				if (Runs(script) && script.started)
					Call(script, "Update");
			RunCoroutines();
			foreach (MonoBehaviour script in scripts)
				if (Runs(script) && script.started)
					Call(script, "LateUpdate");
			foreach (AudioSource source in SceneComponents().OfType<AudioSource>().ToList())
				source.Advance(Time.deltaTime);

			foreach (string file in screenshots)
				File.WriteAllBytes(Path.Combine(Application.persistentDataPath, file), blankPng);
			screenshots.Clear();
			List<Object> doomed = pendingDestroy.ToList();
			pendingDestroy.Clear();
			foreach (Object obj in doomed)
				DestroyNow(obj);
			if (pendingLevel.HasValue) {
				int level = pendingLevel.Value;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		/// Forgets the whole scene and starts time, input and the random generator again, as a new
		/// run of the player does.
		public static void Reset()
		{
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			screenshots.Clear();
			exceptions.Clear();
			pendingLevel = null;
			loadedLevel = -1;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input.Clear();
			Random.seed = 0;
			AdColony.Reset();
			Unibiller.Reset();
		}

		static bool Runs(MonoBehaviour script)
		{
			return !script.destroyed && script.awoken && script.enabled && script.gameObject.activeInHierarchy;
		}

		static bool InScene(GameObject go)
		{
			Transform root = go.transform;
			while (root.parent != null)
				root = root.parent;
			return !go.destroyed && !root.gameObject.isPrefab;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<Component> SceneComponents()
		{
			return objects.Where(o => InScene(o) && o.activeInHierarchy).SelectMany(o => o.components).Where(c => !c.destroyed);
		}

		internal static IEnumerable<GameObject> SelfAndDescendants(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform)
				foreach (GameObject g in SelfAndDescendants(child.gameObject))
					yield return g;
		}

		internal static void ComponentAdded(Component component)
		{
			MonoBehaviour script = component as MonoBehaviour;
			if (script != null && !loading && InScene(script.gameObject) && script.gameObject.activeInHierarchy)
				Awake(script);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (!loading && InScene(go) && go.activeInHierarchy != was)
				Propagate(go, !was);
		}

		/// Wakes the scripts of an object that became active, or tells those of one that went
		/// inactive and ends their coroutines; children that are themselves inactive don't change.
		static void Propagate(GameObject go, bool active)
		{
			foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) {
				if (active && !script.awoken) {
					Awake(script);
				} else if (!active && script.awoken) {
					if (script.enabled)
						Call(script, "OnDisable");
					StopCoroutines(script, null);
				}
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					Propagate(child.gameObject, active);
		}

		static void Awake(MonoBehaviour script)
		{
			script.awoken = true;
			Call(script, "Awake");
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo found;
			if (!methods.TryGetValue(key, out found)) {
				for (Type t = type; found == null && t != null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				methods[key] = found;
			}
			return found;
		}

		/// Calls a script's message method, if it has one; a method that returns an IEnumerator starts
		/// as a coroutine.
		internal static void Call(MonoBehaviour script, string name)
		{
			MethodInfo method = FindMethod(script.GetType(), name);
			if (method == null || method.GetParameters().Length > 0)
				return;
			try {
				IEnumerator routine = method.Invoke(script, null) as IEnumerator;
				if (routine != null)
					StartCoroutine(script, routine, null);
			} catch (TargetInvocationException e) {
				Report(e.InnerException, script.GetType().Name + "." + name);
			}
		}

		static void Report(Exception e, string where)
		{
			exceptions.Add(e);
			Console.WriteLine("Error: " + e.GetType().Name + " in " + where + ": " + e.Message);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine coroutine = new Coroutine { owner = owner, methodName = methodName };
			coroutine.stack.Push(routine);
			coroutines.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine coroutine in coroutines)
				if (coroutine.owner == owner && (methodName == null || coroutine.methodName == methodName))
					coroutine.done = true;
		}

		/// Runs a coroutine up to its next wait: null waits a frame, WaitForSeconds scaled game time,
		/// a Coroutine its end; a yielded IEnumerator runs nested.
		static void Advance(Coroutine coroutine)
		{
			while (!coroutine.done) {
				if (coroutine.stack.Count == 0) {
					coroutine.done = true;
					return;
				}
				IEnumerator top = coroutine.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(e, coroutine.owner.GetType().Name + " coroutine");
					coroutine.done = true;
					return;
				}
				if (!more) {
					coroutine.stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator) {
					coroutine.stack.Push((IEnumerator)yielded);
					continue;
				}
				coroutine.resumeFrame = Time.frameCount + 1;
				WaitForSeconds wait = yielded as WaitForSeconds;
				coroutine.resumeTime = wait != null ? Time.time + wait.seconds : 0f;
				coroutine.waitingFor = yielded as Coroutine;
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine coroutine in coroutines.ToList()) {
				if (coroutine.done)
					continue;
				if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
					coroutine.done = true;
				else if (Time.frameCount >= coroutine.resumeFrame && Time.time >= coroutine.resumeTime
				         && (coroutine.waitingFor == null || coroutine.waitingFor.done))
					Advance(coroutine);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Destroy(Object obj)
		{
			if (obj && !pendingDestroy.Contains(obj))
				pendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				bool active = InScene(go) && go.activeInHierarchy;
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				foreach (Component component in go.components.ToList())
					DestroyComponent(component, active);
				go.transform.SetParentRaw(null);
				go.destroyed = true;
				objects.Remove(go);
			} else if (!(obj is Transform)) {
				Component component = (Component)obj;
				DestroyComponent(component, InScene(component.gameObject) && component.gameObject.activeInHierarchy);
				component.gameObject.components.Remove(component);
			}
		}

		static void DestroyComponent(Component component, bool active)
		{
			MonoBehaviour script = component as MonoBehaviour;
			if (script != null) {
				if (active && script.awoken && script.enabled)
					Call(script, "OnDisable");
				StopCoroutines(script, null);
			}
			component.destroyed = true;
		}

		/// Copies an object with its children and components. Public and [SerializeField] fields are
		/// copied, [Serializable] values and arrays deeply; references into the copied hierarchy point
		/// at the copies, all others (assets, outside objects) are shared.
		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneHierarchy(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, typeof(Component), map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (!loading && copy.activeSelf)
				Propagate(copy, true);
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.active = source.activeSelf;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			if (parent != null)
				copy.transform.SetParentRaw(parent.transform);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component component in source.components) {
				if (component is Transform || component.destroyed)
					continue;
				Component copied = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(copied);
				map[component] = copied;
			}
			foreach (Transform child in source.transform)
				CloneHierarchy(child.gameObject, copy, map);
			return copy;
		}

		static void CopyFields(object source, object target, Type stopAt, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != stopAt; t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)))
						continue;
					field.SetValue(target, CopyValue(field.GetValue(source), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null)) {
				Object copy;
				return map.TryGetValue(obj, out copy) ? copy : obj;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false)
			    && value.GetType().Assembly != typeof(object).Assembly) {
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, typeof(object), map);
				return copy;
			}
			return value;
		}
	}
}

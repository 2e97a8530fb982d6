/*
 * Stand-in for Unity's player loop. Objects made before Play are the loaded scene: no script runs
 * on them (edit mode). Play runs Awake and OnEnable in creation order; each Frame then runs Start,
 * FixedUpdate, Update, LateUpdate, coroutines, invokes and the deferred destroys on simulated time
 * (60 frames a second). Player is the small API a host calls: start play, run frames, deliver
 * pointer, key and trigger events, call a script's method by name as the editor does, and quit.
 * Pointer and trigger events come as part of the last frame: what their handlers destroy is gone
 * when the call returns, as at a frame's end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Player
	{
		public const int FramesPerSecond = 60;
		static readonly Dictionary<GameObject, PointerEventData> pressed = new Dictionary<GameObject, PointerEventData>();

		/// <summary>Set by Application.Quit: the host ends after the frame.</summary>
		public static bool QuitRequested { get; internal set; }

		public static void Play() { World.Play(); }
		public static void Frame() { World.Frame(); }
		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds * FramesPerSecond); i > 0 && !QuitRequested; i--)
				World.Frame();
		}
		/// <summary>Destroys everything, as when the player's window closes, and saves PlayerPrefs.</summary>
		public static void Quit() { World.Quit(); }
		/// <summary>The key is down during the next frame.</summary>
		public static void PressKey(KeyCode key) { World.nextKeys.Add(key); }

		public static void PointerDown(GameObject target)
		{
			Deliver(() =>
			{
				var data = new PointerEventData { position = target.transform.position };
				data.pressPosition = data.position;
				pressed[target] = data;
				Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
			});
		}
		/// <summary>Lifts the pointer; as the event system does, a pressed object then gets the click.</summary>
		public static void PointerUp(GameObject target)
		{
			Deliver(() =>
			{
				bool wasPressed = pressed.ContainsKey(target);
				var data = Pressed(target);
				pressed.Remove(target);
				Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
				if (wasPressed) Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
			});
		}
		public static void Click(GameObject target)
		{
			PointerDown(target);
			PointerUp(target);
		}
		/// <summary>Moves the pointer that pressed the target to delta pixels from where it was pressed.</summary>
		public static void Drag(GameObject target, Vector2 delta)
		{
			Deliver(() =>
			{
				var data = Pressed(target);
				data.position = data.pressPosition + delta;
				Send<IDragHandler>(target, h => h.OnDrag(data));
			});
		}
		/// <summary>The physics' part: mover enters trigger's collider; both sides get OnTriggerEnter.</summary>
		public static void TriggerEnter(GameObject mover, GameObject trigger)
		{
			Deliver(() =>
			{
				Collider moverCollider = mover.GetComponent<Collider>(), triggerCollider = trigger.GetComponent<Collider>();
				foreach (var c in mover.components.OfType<MonoBehaviour>().ToList()) Messages.Send(c, "OnTriggerEnter", triggerCollider);
				foreach (var c in trigger.components.OfType<MonoBehaviour>().ToList()) Messages.Send(c, "OnTriggerEnter", moverCollider);
			});
		}
		/// <summary>Runs the host's input, such as a hand moving a toggle, inside the last frame, whose end then destroys.</summary>
		public static void Deliver(Action input)
		{
			input();
			World.FlushDestroys();
		}
		/// <summary>Calls a method by name, private ones included, as the editor calls Reset and context menus.</summary>
		public static object Call(Object target, string method, params object[] args) { return Messages.Send(target, method, args); }

		static PointerEventData Pressed(GameObject target)
		{
			PointerEventData data;
			return pressed.TryGetValue(target, out data) ? data : new PointerEventData { position = target.transform.position, pressPosition = target.transform.position };
		}
		/// <summary>Like the event system: the nearest object up the hierarchy that handles the event gets it.</summary>
		static void Send<T>(GameObject target, Action<T> action)
		{
			for (Transform t = target.transform; !(t is null); t = t.parent)
			{
				var handlers = t.gameObject.components.OfType<T>().ToList();
				if (handlers.Count == 0) continue;
				foreach (T h in handlers)
				{
					try { action(h); }
					catch (Exception e) { Debug.LogException(e); }
				}
				return;
			}
		}
	}

	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		internal static bool playing;
		static bool inCoroutines;
		internal static int frame;
		internal static double time;

		class Invocation { internal Component owner; internal string method; internal double due; internal int frame; }

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
			components.Add(c);
			if (c is Transform t) go.transform = t;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) ? ToRect(go) : go.transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in req.types)
					if (go.GetComponent(t) is null) AddComponent(go, t);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			Serializer.FillDefaults(c, 0);
			if (playing && go.activeInHierarchy) Awaken(c);
			return c;
		}

		static RectTransform ToRect(GameObject go)
		{
			if (go.transform is RectTransform r) return r;
			Transform old = go.transform;
			var rt = new RectTransform { owner = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl, parentT = old.parentT };
			if (!(old.parentT is null)) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			foreach (Transform child in old.children) { child.parentT = rt; rt.children.Add(child); }
			go.components[go.components.IndexOf(old)] = rt;
			components[components.IndexOf(old)] = rt;
			go.transform = rt;
			old.destroyed = true;
			return rt;
		}

		static bool Live(Component c) { return c is MonoBehaviour && c.awoken && !c.destroyed && c.gameObject.activeInHierarchy; }

		static void Awaken(Component c)
		{
			c.awoken = true;
			if (!(c is MonoBehaviour)) return;
			Messages.Send(c, "Awake");
			Refresh(c);
		}

		/// <summary>Brings OnEnable and OnDisable in line with the component's state.</summary>
		static void Refresh(Component c)
		{
			if (!playing || !c.awoken || c.destroyed || !(c is MonoBehaviour)) return;
			bool on = c.gameObject.activeInHierarchy;
			if (on == c.enabledNow) return;
			c.enabledNow = on;
			if (!on) StopCoroutines(c, null);
			Messages.Send(c, on ? "OnEnable" : "OnDisable");
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.active == value) return;
			bool was = go.activeInHierarchy;
			go.active = value;
			ActiveChanged(go, was);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (!playing || was == go.activeInHierarchy) return;
			foreach (var c in Branch(go).SelectMany(g => g.components).ToList())
			{
				if (c.awoken) Refresh(c);
				else if (go.activeInHierarchy) Awaken(c);
			}
		}

		/// <summary>The object and the descendants whose own flags are on.</summary>
		static IEnumerable<GameObject> Branch(GameObject go)
		{
			yield return go;
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.active)
					foreach (var g in Branch(child.gameObject)) yield return g;
		}

		internal static IEnumerable<GameObject> Hierarchy(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			yield return go;
			foreach (var child in go.transform.children.ToList())
				foreach (var g in Hierarchy(child.gameObject, includeInactive)) yield return g;
		}

		internal static void Play()
		{
			PlayerPrefs.Reload();
			playing = true;
			Player.QuitRequested = false;
			foreach (var c in components.ToList())
				if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Awaken(c);
		}

		internal static void Instantiated(GameObject root)
		{
			if (!playing) return;
			foreach (var c in Hierarchy(root, false).SelectMany(g => g.components).ToList())
				if (!c.awoken && !c.destroyed) Awaken(c);
		}

		internal static void Frame()
		{
			// What a direct call between frames destroyed goes before the frame, as if that call came within the last one.
			FlushDestroys();
			frame++;
			time += 1.0 / Player.FramesPerSecond;
			keys.Clear();
			keys.UnionWith(nextKeys);
			nextKeys.Clear();
			foreach (var c in components.ToList())
				if (!c.started && Live(c) && !Doomed(c)) { c.started = true; Messages.Send(c, "Start"); }
			foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
				foreach (var c in components.ToList())
					if (c.started && Live(c)) Messages.Send(c, message);
			inCoroutines = true;
			foreach (var co in coroutines.ToList())
				if (!co.done && frame >= co.wakeFrame && time + 1e-6 >= co.wakeTime) Step(co);
			inCoroutines = false;
			coroutines.RemoveAll(co => co.done);
			foreach (var inv in invokes.ToList())
				if (frame >= inv.frame && time + 1e-6 >= inv.due && invokes.Remove(inv) && inv.owner)
					Messages.Send(inv.owner, inv.method);
			FlushDestroys();
			keys.Clear();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, Func<IEnumerator> routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, methodName = name, routine = routine() };
			if (co.routine == null) return null;
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) co.done = true;
			if (co.done) return;
			object y = co.routine.Current;
			co.wakeFrame = frame + 1;
			co.wakeTime = 0;
			if (y is WaitForSeconds w) co.wakeTime = time + w.seconds;
			else if (y is WaitForEndOfFrame && !inCoroutines) co.wakeFrame = frame;
		}

		internal static void StopCoroutines(Component owner, string name)
		{
			foreach (var co in coroutines)
				if (ReferenceEquals(co.owner, owner) && (name == null || co.methodName == name)) co.done = true;
		}

		internal static void Invoke(Component owner, string method, float delay)
		{
			invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, frame = frame + 1 });
		}

		internal static void CancelInvoke(Component owner, string method)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		internal static void Destroy(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (!playing) DestroyNow(obj);
			else if (!toDestroy.Any(o => ReferenceEquals(o, obj))) toDestroy.Add(obj);
		}

		/// <summary>A component whose object, or an ancestor, waits to be destroyed gets no Start.</summary>
		static bool Doomed(Component c)
		{
			if (toDestroy.Any(o => ReferenceEquals(o, c))) return true;
			for (Transform t = c.transform; !(t is null); t = t.parentT)
				if (toDestroy.Any(o => ReferenceEquals(o, t.gameObject))) return true;
			return false;
		}

		internal static void FlushDestroys()
		{
			while (toDestroy.Count > 0)
			{
				var obj = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed || obj is Transform) return;
			var go = obj as GameObject;
			var all = go is null ? new List<GameObject>() : Hierarchy(go, true).ToList();
			var comps = go is null ? (obj is Component one ? new List<Component> { one } : null) : all.SelectMany(g => g.components).ToList();
			if (comps == null) { obj.destroyed = true; return; }
			foreach (var c in comps)
				if (c.enabledNow) { c.enabledNow = false; Messages.Send(c, "OnDisable"); }
			foreach (var c in comps)
				if (c.awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy");
			if (go != null && !(go.transform.parentT is null)) go.transform.parentT.children.Remove(go.transform);
			foreach (var c in comps)
			{
				c.owner.components.Remove(c);
				components.Remove(c);
				StopCoroutines(c, null);
				invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
				c.destroyed = true;
			}
			foreach (var g in all)
			{
				objects.Remove(g);
				g.destroyed = true;
			}
		}

		internal static void Quit()
		{
			foreach (var go in objects.Where(g => g.transform.parentT is null).ToList()) DestroyNow(go);
			FlushDestroys();
			if (playing) PlayerPrefs.Save();
			playing = false;
			Player.QuitRequested = false;
			coroutines.Clear();
			invokes.Clear();
			keys.Clear();
			nextKeys.Clear();
			frame = 0;
			time = 0;
		}
	}

	/// <summary>Finds the engine's messages by name on a type and its base types, private ones included.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int args)
		{
			MethodInfo m;
			if (cache.TryGetValue((type, name, args), out m)) return m;
			for (Type t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return cache[(type, name, args)] = m;
		}

		/// <summary>Calls the message if the type has it; an exception is logged, as the engine does, and play goes on.</summary>
		internal static object Send(Object target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
	}
}

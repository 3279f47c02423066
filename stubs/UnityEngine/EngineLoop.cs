// Stand-in for the Unity player loop: keeps the live objects, delivers Unity's messages by name
// (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, ...), steps coroutines once a
// frame and advances Time by a fixed step. The player and the tests drive it; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FrameTime = 1f / 30f;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		// Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys.
		public static void Frame()
		{
			// Time moves by the fixed FrameTime each frame, however long the frame really took; in
			// Unity deltaTime follows elapsed real time.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			foreach (MonoBehaviour b in Behaviours())
				if (!b.m_started && b.isActiveAndEnabled)
				{
					b.m_started = true;
					Invoke(b, "Start", null, true);
				}
			// No FixedUpdate pass is run here, unlike Unity, which calls FixedUpdate at its fixed
			// physics rate.
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_started && b.isActiveAndEnabled)
					Invoke(b, "Update", null, false);
			StepCoroutines(false);
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_started && b.isActiveAndEnabled)
					Invoke(b, "LateUpdate", null, false);
			// OnGUI runs once per frame here; Unity calls it for each GUI event, at least layout
			// and repaint, so several times a frame.
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_started && b.isActiveAndEnabled)
					Invoke(b, "OnGUI", null, false);
			StepCoroutines(true);
			for (int i = 0; i < s_destroyQueue.Count; i++)
				if (s_destroyQueue[i].Value <= Time.time)
				{
					Object o = s_destroyQueue[i].Key;
					s_destroyQueue.RemoveAt(i--);
					DestroyNow(o);
				}
		}

		// Runs frames until the given game seconds (unscaled) have passed, or the game quits.
		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FrameTime * 0.5f;
			while (Time.realtimeSinceStartup < end && !QuitRequested)
				Frame();
		}

		// Destroys every object and resets time and the engine's statics (for tests).
		public static void Reset()
		{
			// Objects that an OnDestroy makes on the way (a window's backdrop, the tween runner) go
			// in the next pass.
			List<GameObject> roots;
			while ((roots = Objects.Where(g => g.transform.parent == null).ToList()).Count > 0)
				foreach (GameObject g in roots)
					DestroyNow(g);
			Objects.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			QuitRequested = false;
			Time.ResetClock();
			PlayerPrefs.DeleteAll();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in Objects.ToArray())
				if (!g.m_destroyed && g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour && !c.m_destroyed)
							list.Add((MonoBehaviour)c);
			return list;
		}
		internal static IEnumerable<MonoBehaviour> ActiveBehaviours() { return Behaviours().Where(b => b.isActiveAndEnabled); }

		internal static void Register(GameObject g) { Objects.Add(g); }

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethod);
			s_methods[key] = found;
			return found;
		}

		// Calls a message by name; a method returning IEnumerator starts as a coroutine when allowed.
		internal static bool Invoke(Component c, string name, object arg, bool coroutine)
		{
			MethodInfo m = null;
			if (arg != null)
				m = FindMethod(c.GetType(), name, 1);
			object[] args = null;
			if (m != null)
				args = new[] { arg };
			else
				m = FindMethod(c.GetType(), name, 0);
			if (m == null)
			{
				m = FindMethod(c.GetType(), name, 1);
				if (m == null)
					return false;
				ParameterInfo p = m.GetParameters()[0];
				args = new[] { p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null };
			}
			try
			{
				object r = m.Invoke(c, args);
				if (coroutine && r is IEnumerator && c is MonoBehaviour)
					StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		// As in Unity, messages reach disabled components too, but not inactive objects.
		internal static bool Send(GameObject g, string name, object arg)
		{
			bool any = false;
			if (g.activeInHierarchy)
				foreach (Component c in g.m_components.ToArray())
					if (!c.m_destroyed)
						any |= Invoke(c, name, arg, true);
			return any;
		}

		// Sends a message to every active behaviour (OnApplicationQuit, network messages, ...).
		public static void SendToAll(string name, object arg = null)
		{
			foreach (GameObject g in Objects.ToArray())
				if (!g.m_destroyed && g.activeInHierarchy)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour && !c.m_destroyed)
							Invoke(c, name, arg, true);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && c.gameObject.activeInHierarchy)
				Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Invoke(b, "Awake", null, false);
			}
			if (b.m_enabled && !b.m_onEnableCalled && !b.m_destroyed && b.gameObject.activeInHierarchy)
			{
				b.m_onEnableCalled = true;
				Invoke(b, "OnEnable", null, false);
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (b.m_onEnableCalled)
			{
				b.m_onEnableCalled = false;
				Invoke(b, "OnDisable", null, false);
			}
		}

		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !c.gameObject.activeInHierarchy)
				return;
			if (c.m_enabled)
				Wake(b);
			else
				Sleep(b);
		}

		internal static void ActiveChanged(GameObject g, bool wasActive)
		{
			bool now = g.activeInHierarchy;
			if (now == wasActive)
				return;
			foreach (MonoBehaviour b in Tree(g).Where(x => x.activeInHierarchy).SelectMany(x => x.m_components.OfType<MonoBehaviour>()).ToArray())
				if (now)
					Wake(b);
			if (!now)
				foreach (GameObject x in Tree(g))
					if (!x.m_destroyed)
						foreach (MonoBehaviour b in x.m_components.OfType<MonoBehaviour>().ToArray())
						{
							Sleep(b);
							StopCoroutines(b, co => true);
						}
		}

		static List<GameObject> Tree(GameObject g)
		{
			List<GameObject> list = new List<GameObject> { g };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.m_children)
					list.Add(c.gameObject);
			return list;
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed)
				return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				// As in the engine, every component of the hierarchy gets its OnDestroy while the
				// others are still there; then all of them go.
				List<GameObject> tree = Tree(g);
				foreach (GameObject t in tree)
					foreach (Component c in t.m_components.ToArray())
						if (!c.m_destroyed)
							DestroyComponent(c);
				foreach (GameObject t in tree)
				{
					foreach (Component c in t.m_components)
						c.m_destroyed = true;
					t.m_destroyed = true;
					Objects.Remove(t);
				}
				if (g.transform.m_parent != null)
					g.transform.m_parent.m_children.Remove(g.transform);
			}
			else if (o is Transform)
				DestroyNow(((Transform)o).gameObject);
			else if (o is Component)
			{
				DestroyComponent((Component)o);
				o.m_destroyed = true;
				((Component)o).gameObject.m_components.Remove((Component)o);
			}
			else
				o.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Sleep(b);
				StopCoroutines(b, co => true);
				if (b.m_awoken)
					Invoke(b, "OnDestroy", null, false);
			}
		}

		// Makes a copy of a hierarchy as Unity's Instantiate does: new components get the serialized
		// fields (public or [SerializeField]) of the originals, and references into the copied
		// hierarchy point at the copies; other fields keep their initial values.
		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component && !(pair.Value is Transform))
					CopyFields(pair.Key, pair.Value, map);
			copy.m_activeSelf = original.m_activeSelf;
			if (copy.activeInHierarchy)
				ActiveChanged(copy, false);
			return copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name + (parent == null ? "(Clone)" : ""));
			g.m_activeSelf = parent == null ? false : src.m_activeSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.m_parent = parent;
			if (parent != null)
				parent.m_children.Add(g.transform);
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = g;
				if (c is Behaviour)
					((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				g.m_components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.m_children)
				CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			if (v is Object)
			{
				Object n;
				return map.TryGetValue((Object)v, out n) ? n : v;
			}
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++)
					a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v)
					l.Add(CopyValue(e, map));
				return l;
			}
			if (v.GetType().IsSerializable && v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object n = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, n, map);
				return n;
			}
			// Here the copy shares the object itself, for instance one of a class without
			// [Serializable]; Unity does not serialize such a field, so its copy keeps the field's
			// initial value.
			return v;
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static IEnumerator InvokeLater(MonoBehaviour owner, string method, float time, float repeat)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Invoke(owner, method, null, true);
				if (repeat >= 0f)
					yield return new WaitForSeconds(repeat);
			}
			while (repeat >= 0f);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.Owner == (object)owner && which(co))
				{
					co.Done = true;
					s_coroutines.Remove(co);
				}
		}
		internal static bool HasCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which) { return s_coroutines.Any(c => c.Owner == (object)owner && !c.Done && which(c)); }

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.Done)
					continue;
				if ((co.Waiting is WaitForEndOfFrame) != endOfFrame)
					continue;
				if (!endOfFrame && co.SteppedFrame == Time.frameCount)
					continue;
				if (co.Waiting is WaitForSeconds && Time.time < co.WaitUntil)
					continue;
				if (co.Waiting is Coroutine && !((Coroutine)co.Waiting).Done)
					continue;
				if (co.Waiting is AsyncOperation && !((AsyncOperation)co.Waiting).isDone)
					continue;
				if (co.Waiting is CustomYieldInstruction && ((CustomYieldInstruction)co.Waiting).keepWaiting)
					continue;
				Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			co.Waiting = null;
			co.SteppedFrame = Time.frameCount;
			while (co.Stack.Count > 0 && !co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					co.Stack.Clear();
					break;
				}
				if (!more)
				{
					co.Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction))
				{
					co.Stack.Push((IEnumerator)y);
					continue;
				}
				co.Waiting = y;
				if (y is WaitForSeconds)
					co.WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
			co.Done = true;
			s_coroutines.Remove(co);
		}
	}
}

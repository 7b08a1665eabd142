// A plain stand-in for the Unity engine, not the engine: the life cycle, coroutines, frames, time,
// input and logging, and the host's calls that drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What a host calls to drive the stand-in: run a frame, press a key, call OnValidate as the
	/// editor does, or clear the scene.
	/// </summary>
	public static class EngineHost
	{
		/// <summary>
		/// One frame: Start, Update, coroutines, LateUpdate, end of frame. Out of play mode only
		/// [ExecuteInEditMode] scripts get Start, Update and LateUpdate.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			// Both deltas always match here, since there is no timeScale; in Unity deltaTime is
			// scaled by Time.timeScale and unscaledDeltaTime is not.
			Time.unscaledDeltaTime = deltaTime;
			Time.time += deltaTime;
			Engine.keysDown = Engine.keysPressed;
			Engine.keysPressed = new HashSet<KeyCode>();

			foreach (Behaviour b in Engine.behaviours.ToArray())
				if (Engine.Runs(b) && !b.started)
				{
					b.started = true;
					Engine.Call(b, "Start");
				}
			Engine.Send("Update");

			Engine.stamp++;
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (!c.done && c.frame < Time.frameCount && Engine.Ready(c.waitFor, c.resumeTime))
					Engine.Step(c);

			Engine.Send("LateUpdate");

			int endOfFrame = ++Engine.stamp;
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (!c.done && c.waitFor is WaitForEndOfFrame && c.stamp < endOfFrame)
					Engine.Step(c);

			Engine.keysDown.Clear();
		}

		/// <summary>Input.GetKeyDown(key) is true in the next frame only.</summary>
		public static void PressKey(KeyCode key)
		{
			Engine.keysPressed.Add(key);
		}

		public static void Validate(MonoBehaviour behaviour)
		{
			Engine.Call(behaviour, "OnValidate");
		}

		/// <summary>Empties the scene and sets time, input and the application back to a player's start.</summary>
		public static void Reset()
		{
			Engine.objects.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.keysPressed.Clear();
			EventSystems.EventSystem.current = null;
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.frameCount = 0;
			Application.isEditor = false;
			Application.isPlaying = true;
		}
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static int stamp;

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls a message the way Unity does: by name, on the class or a base class, whatever its access.</summary>
		internal static void Call(Behaviour behaviour, string message)
		{
			Type type = behaviour.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[(type, message)] = method;
			}
			method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static bool Runs(Behaviour b)
		{
			return b.live && b is MonoBehaviour && (Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true));
		}

		internal static void Send(string message)
		{
			foreach (Behaviour b in behaviours.ToArray())
				if (Runs(b) && b.started)
					Call(b, message);
		}

		/// <summary>
		/// Brings every behaviour on the object and below it in line with its state: Awake once
		/// active, OnEnable when enabled and active, OnDisable when no longer, and an inactive
		/// object's coroutines ended.
		/// </summary>
		internal static void Refresh(GameObject go)
		{
			foreach (Component component in go.components.ToArray())
			{
				if (!(component is Behaviour b))
					continue;
				if (go.activeInHierarchy && !b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
				bool live = go.activeInHierarchy && b.enabled && b.awoken;
				if (live != b.live)
				{
					b.live = live;
					Call(b, live ? "OnEnable" : "OnDisable");
				}
				if (!go.activeInHierarchy)
					coroutines.FindAll(c => c.owner == b).ForEach(Stop);
			}
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static bool Ready(object waitFor, float resumeTime)
		{
			if (waitFor is WaitForSeconds)
				return Time.time >= resumeTime;
			return !(waitFor is WaitForEndOfFrame) && !(waitFor is Coroutine);
		}

		/// <summary>Runs a coroutine to its next yield; one that ends resumes those waiting on it.</summary>
		internal static void Step(Coroutine c)
		{
			bool more = c.routine.MoveNext();
			if (c.done)
				return;
			if (!more)
			{
				Stop(c);
				foreach (Coroutine waiting in coroutines.ToArray())
					if (waiting.waitFor == c && !waiting.done)
						Step(waiting);
				return;
			}
			c.waitFor = c.routine.Current;
			c.frame = Time.frameCount;
			c.stamp = stamp;
			if (c.waitFor is WaitForSeconds wait)
				c.resumeTime = Time.time + wait.seconds;
			else if (c.waitFor is Coroutine inner && inner.done)
				c.waitFor = null;
		}

		internal static void Stop(Coroutine c)
		{
			if (c == null)
				return;
			c.done = true;
			coroutines.Remove(c);
		}

		/// <summary>
		/// Copies an object with its children and components: public and [SerializeField] fields
		/// are copied, and references inside the copied tree point at the copies.
		/// </summary>
		internal static T Clone<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, copies);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), copies);
			copy.transform.SetParent(parent);
			return (T)copies[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name) { active = source.active, layer = source.layer };
			copies[source] = copy;
			foreach (Component component in source.components)
			{
				Component copied = component is Transform && !(component is RectTransform) ? copy.transform : (Component)Activator.CreateInstance(component.GetType(), true);
				if (copied != copy.transform)
					copy.Attach(copied);
				copies[component] = copied;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform copiedChild = CopyTree(child.gameObject, copies).transform;
				copiedChild.parentTransform = copy.transform;
				copy.transform.children.Add(copiedChild);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> copies)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly;
					if (serialized && Copyable(field.FieldType))
						field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, copies));
				}
		}

		static bool Copyable(Type type)
		{
#pragma warning disable SYSLIB0050 // [Serializable] marks the classes that Unity copies
			// UnityEvent fields are skipped, so a clone keeps the empty event made by its own
			// field initializer; Unity's Instantiate copies an event's serialized persistent
			// listeners.
			return !typeof(Events.UnityEventBase).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.IsValueType || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type)
				|| (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) || (type.Attributes & TypeAttributes.Serializable) != 0);
#pragma warning restore SYSLIB0050
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> copies)
		{
			if (value == null || type.IsValueType || value is string)
				return value;
			if (value is Object unityObject)
				return copies.TryGetValue(unityObject, out Object copied) ? copied : unityObject;
			if (value is IList list)
			{
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList result = type.IsArray ? Array.CreateInstance(elementType, list.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count; i++)
				{
					object element = CopyValue(list[i], elementType, copies);
					if (type.IsArray)
						result[i] = element;
					else
						result.Add(element);
				}
				return result;
			}
			object copy = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, copy, value.GetType(), copies);
			return copy;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal int frame, stamp;
		internal float resumeTime;
		internal bool done;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Here Ready treats this like a null yield, so the coroutine resumes in the next frame after
	/// Update, while Unity resumes it after the physics step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>As in a player; a host may set both to reach the edit-mode paths.</summary>
	public static class Application
	{
		/// <summary>
		/// Both can be set here; in Unity isEditor and isPlaying are read-only.
		/// </summary>
		public static bool isEditor { get; set; } = false;
		public static bool isPlaying { get; set; } = true;
	}

	/// <summary>
	/// Only None and Escape exist here, unlike Unity's full key list, but both keep Unity's values.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			// Only keys sent through EngineHost.PressKey are seen here, while Unity reads the real
			// keyboard or device.
			return Engine.keysDown.Contains(key);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored here, while Unity uses it to link the message to that
		/// object in the editor console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}

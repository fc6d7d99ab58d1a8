// Stand-in for the Unity engine's player loop (not the engine): Engine.Frame calls Start and Update
// on every live MonoBehaviour, steps coroutines (WaitForSeconds against Time, WaitForEndOfFrame,
// nested coroutines) and delivers queued engine messages by method name, as the engine does. Time,
// Application and Debug live here too. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> gameObjects = new List<GameObject>();

		private static List<Coroutine> coroutines = new List<Coroutine>();

		private static Queue<KeyValuePair<string, object[]>> messages = new Queue<KeyValuePair<string, object[]>>();

		/// <summary>
		/// Runs one frame of deltaTime seconds.
		/// </summary>
		public static void Frame(float _deltaTime)
		{
			Application.isPlaying = true;
			Time.deltaTime = _deltaTime;
			Time.time += _deltaTime;
			lock (Engine.messages)
			{
				while (Engine.messages.Count > 0)
				{
					KeyValuePair<string, object[]> message = Engine.messages.Dequeue();
					Engine.Broadcast(message.Key, message.Value);
				}
			}
			foreach (MonoBehaviour behaviour in Engine.Behaviours())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Engine.Invoke(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in Engine.Behaviours())
			{
				Engine.Invoke(behaviour, "Update");
			}
			foreach (Coroutine coroutine in Engine.coroutines.ToArray())
			{
				if (coroutine.owner.destroyed)
				{
					coroutine.done = true;
				}
				else if (coroutine.IsReady())
				{
					coroutine.Step();
				}
			}
			Engine.coroutines.RemoveAll((Coroutine _c) => _c.done);
		}

		/// <summary>
		/// Delivers an engine message to every live component by method name at once.
		/// </summary>
		public static void Broadcast(string _methodName, params object[] _args)
		{
			foreach (GameObject go in Engine.gameObjects.ToArray())
			{
				go.SendMessage(_methodName, _args);
			}
		}

		/// <summary>
		/// Queues an engine message for the start of the next frame.
		/// </summary>
		public static void Post(string _methodName, params object[] _args)
		{
			lock (Engine.messages)
			{
				Engine.messages.Enqueue(new KeyValuePair<string, object[]>(_methodName, _args));
			}
		}

		/// <summary>
		/// Destroys every object and forgets all state, as a new scene with nothing in it.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in Engine.gameObjects.ToArray())
			{
				Object.Destroy(go);
			}
			Engine.coroutines.Clear();
			lock (Engine.messages)
			{
				Engine.messages.Clear();
			}
			Time.time = 0f;
			Application.isPlaying = false;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			Coroutine coroutine = new Coroutine(_owner, _routine);
			coroutine.Step();
			if (!coroutine.done)
			{
				Engine.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		internal static bool Invoke(object _target, string _methodName, params object[] _args)
		{
			if (_target is Behaviour && !((Behaviour)_target).enabled && _methodName == "Update")
			{
				return false;
			}
			for (Type type = _target.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == _methodName && method.GetParameters().Length == _args.Length)
					{
						try
						{
							method.Invoke(_target, _args);
						}
						catch (TargetInvocationException ex)
						{
							Debug.LogError(_methodName + " of " + _target.GetType().Name + ": " + ex.InnerException);
						}
						return true;
					}
				}
			}
			return false;
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Engine.gameObjects.ToArray())
			{
				if (!go.activeSelf)
				{
					continue;
				}
				foreach (Component component in go.components.ToArray())
				{
					if (component is MonoBehaviour && !component.destroyed)
					{
						list.Add((MonoBehaviour)component);
					}
				}
			}
			return list;
		}
	}

	public class YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;

		internal bool done;

		private Stack<IEnumerator> routines = new Stack<IEnumerator>();

		private object current;

		private float resumeTime;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			this.owner = _owner;
			this.routines.Push(_routine);
		}

		internal bool IsReady()
		{
			if (this.current is WaitForSeconds)
			{
				return Time.time >= this.resumeTime;
			}
			if (this.current is Coroutine)
			{
				return ((Coroutine)this.current).done;
			}
			if (this.current is AsyncOperation)
			{
				return ((AsyncOperation)this.current).isDone;
			}
			if (this.current is WWW)
			{
				return ((WWW)this.current).isDone;
			}
			return true;
		}

		internal void Step()
		{
			while (this.routines.Count > 0)
			{
				IEnumerator routine = this.routines.Peek();
				if (!routine.MoveNext())
				{
					this.routines.Pop();
					continue;
				}
				this.current = routine.Current;
				if (this.current is IEnumerator)
				{
					this.routines.Push((IEnumerator)this.current);
					continue;
				}
				if (this.current is WaitForSeconds)
				{
					this.resumeTime = Time.time + ((WaitForSeconds)this.current).seconds;
				}
				return;
			}
			this.done = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float _seconds)
		{
			this.seconds = _seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }

		public static float time { get; internal set; }
	}

	public static class Application
	{
		public static bool isPlaying { get; internal set; }

		/// <summary>
		/// The scene loaded last; the stand-in loads no scene but records its name.
		/// </summary>
		public static string loadedLevelName { get; private set; } = string.Empty;

		/// <summary>
		/// Set by Quit; the host's frame loop stops on it.
		/// </summary>
		public static bool isQuitting { get; internal set; }

		public static void Quit()
		{
			Application.isQuitting = true;
			Engine.Broadcast("OnApplicationQuit");
		}

		/// <summary>
		/// Tells the scene's objects by OnLevelWasLoaded in the next frame; the stand-in has no list
		/// of scenes, so the level is always 0.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string _levelName)
		{
			Application.loadedLevelName = _levelName;
			Debug.Log("Loaded scene " + _levelName);
			Engine.Post("OnLevelWasLoaded", 0);
			return new AsyncOperation { isDone = true };
		}
	}

	public static class Debug
	{
		public static void Log(object _message)
		{
			Console.WriteLine(_message);
		}

		public static void LogWarning(object _message)
		{
			Console.WriteLine("WRN " + _message);
		}

		public static void LogError(object _message)
		{
			Console.WriteLine("ERR " + _message);
		}
	}

	public class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;

		public readonly float max;

		public RangeAttribute(float _min, float _max)
		{
			this.min = _min;
			this.max = _max;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute
	{
	}
}

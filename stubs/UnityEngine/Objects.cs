// Stand-in for the Unity engine's object model: GameObject, Component, Behaviour, MonoBehaviour and
// Transform, with components added and found by type and children found by name, and AudioSource,
// which keeps the names of the clips it played. Written for this project; not the engine.
// Engine.cs runs their Awake, Start, Update and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public string name = string.Empty;

		/// <summary>
		/// Destroys at once, with the object's children and components; Unity delays destruction
		/// until after the current Update loop.
		/// </summary>
		public static void Destroy(Object _obj)
		{
			if (_obj == null || _obj.destroyed)
			{
				return;
			}
			_obj.destroyed = true;
			GameObject go = _obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					Object.Destroy(child.gameObject);
				}
				foreach (Component component in go.components.ToArray())
				{
					Object.Destroy(component);
				}
				Engine.gameObjects.Remove(go);
				return;
			}
			Component comp = _obj as Component;
			if (comp != null && comp.gameObject != null)
			{
				comp.gameObject.components.Remove(comp);
				Engine.Invoke(comp, "OnDestroy");
			}
		}

		/// <summary>
		/// Nothing is unloaded when a level loads here, so every object already outlives it.
		/// </summary>
		public static void DontDestroyOnLoad(Object _target)
		{
		}

		/// <summary>
		/// Also returns components on inactive objects; Unity's FindObjectOfType skips those.
		/// </summary>
		public static Object FindObjectOfType(Type _type)
		{
			foreach (GameObject go in Engine.gameObjects)
			{
				foreach (Component component in go.components)
				{
					if (_type.IsInstanceOfType(component))
					{
						return component;
					}
				}
			}
			return null;
		}

		public static implicit operator bool(Object _exists)
		{
			return _exists != null && !_exists.destroyed;
		}

		public override string ToString()
		{
			return this.name + " (" + base.GetType().Name + ")";
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		private bool active = true;

		public GameObject(string _name)
		{
			this.name = _name;
			Engine.gameObjects.Add(this);
			this.AddComponent<Transform>();
		}

		public Transform transform
		{
			get { return (Transform)this.components[0]; }
		}

		public bool activeSelf
		{
			get { return this.active; }
		}

		/// <summary>
		/// Only sets the flag; Unity's SetActive also sends OnEnable or OnDisable to the object's
		/// behaviours.
		/// </summary>
		public void SetActive(bool _value)
		{
			this.active = _value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type _type)
		{
			Component component = (Component)Activator.CreateInstance(_type, true);
			component.gameObject = this;
			component.name = this.name;
			this.components.Add(component);
			if (component is MonoBehaviour)
			{
				Engine.Invoke(component, "Awake");
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in this.components)
			{
				if (component is T)
				{
					return (T)component;
				}
			}
			return null;
		}

		public void SendMessage(string _methodName, params object[] _args)
		{
			foreach (Component component in this.components.ToArray())
			{
				Engine.Invoke(component, _methodName, _args);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return this.gameObject.transform; }
		}

		public NetworkView networkView
		{
			get { return this.GetComponent<NetworkView>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			return this.gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public static void print(object _message)
		{
			Debug.Log(_message);
		}

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			return Engine.StartCoroutine(this, _routine);
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();

		private Transform parentTransform;

		public Vector3 localPosition;

		public Vector3 position;

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Transform parent
		{
			get
			{
				return this.parentTransform;
			}
			set
			{
				if (this.parentTransform != null)
				{
					this.parentTransform.children.Remove(this);
				}
				this.parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public Transform GetChild(int _index)
		{
			return this.children[_index];
		}

		/// <summary>
		/// Matches direct children by exact name only; Unity's Find also takes paths such as a/b.
		/// </summary>
		public Transform Find(string _name)
		{
			foreach (Transform child in this.children)
			{
				if (child.gameObject.name == _name)
				{
					return child;
				}
			}
			return null;
		}
	}
}

namespace UnityEngine
{
	/// <summary>
	/// Plays sounds by clip name; the stand-in keeps the names it played, in order.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public readonly List<string> played = new List<string>();

		public void PlayOneShot(string _clipName)
		{
			this.played.Add(_clipName);
		}
	}
}

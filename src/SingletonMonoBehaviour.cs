using UnityEngine;

/// <summary>
/// A behaviour with one instance: the first that wakes, or one made on the first read of Instance.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (!SingletonMonoBehaviour<T>.instance)
			{
				SingletonMonoBehaviour<T>.instance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return SingletonMonoBehaviour<T>.instance;
		}
	}

	protected void Awake()
	{
		if (SingletonMonoBehaviour<T>.instance && SingletonMonoBehaviour<T>.instance != this)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		SingletonMonoBehaviour<T>.instance = (T)((object)this);
		this.singletonCreated();
		this.singletonAwake();
	}

	protected virtual void singletonAwake()
	{
	}

	protected virtual void singletonCreated()
	{
	}
}

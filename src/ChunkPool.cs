using System.Collections.Generic;

/// <summary>
/// Keeps freed objects to hand them out again.
/// </summary>
public class ChunkPool<T> where T : new()
{
	private Stack<T> pool = new Stack<T>();

	public T AllocSync(bool _bReset)
	{
		lock (this.pool)
		{
			if (this.pool.Count > 0)
			{
				return this.pool.Pop();
			}
		}
		return new T();
	}

	public void FreeSync(T _t)
	{
		lock (this.pool)
		{
			this.pool.Push(_t);
		}
	}
}

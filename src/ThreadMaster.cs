/*
 * Keeps a shared list of the names of threads made through Create, which returns them unstarted.
 * Thread wrappers call Remove with their own name when their body returns.
 */
using System.Collections.Generic;
using System.Threading;

public class ThreadMaster
{

	public static List<string> ThreadNames = new List<string>();

	public static Thread Create(string _name, ParameterizedThreadStart _start)
	{
		lock (ThreadNames)
		{
			ThreadNames.Add(_name);
			return new Thread(_start)
			{
				Name = _name
			};
		}
	}

	public static Thread Create(string _name, ThreadStart _threadStart)
	{
		lock (ThreadNames)
		{
			ThreadNames.Add(_name);
			return new Thread(_threadStart)
			{
				Name = _name
			};
		}
	}

	public static void Remove(string _name)
	{
		lock (ThreadNames)
		{
			// Only the first matching name is removed, so a duplicate name needs its own call.
			ThreadNames.Remove(_name);
		}
	}
}

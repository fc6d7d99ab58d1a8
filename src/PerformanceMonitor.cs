using System.Collections.Generic;

/// <summary>
/// Named counters that timers and other parts add their measurements to.
/// </summary>
public class PerformanceMonitor
{
	public static readonly Dictionary<string, long> Counters = new Dictionary<string, long>();

	public static void IncrementCounter(string _name, long _value)
	{
		lock (PerformanceMonitor.Counters)
		{
			long value;
			PerformanceMonitor.Counters.TryGetValue(_name, out value);
			PerformanceMonitor.Counters[_name] = value + _value;
		}
	}
}

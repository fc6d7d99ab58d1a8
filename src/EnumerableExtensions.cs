/*
 * Adds IsEmpty to sequences, which is true when a sequence holds no element.
 */
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
	public static bool IsEmpty<T>(this IEnumerable<T> _source)
	{
		return !_source.Any<T>();
	}
}

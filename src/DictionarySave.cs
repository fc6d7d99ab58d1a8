using System.Collections.Generic;

/// <summary>
/// A dictionary whose indexer reads the default value for a missing key instead of throwing.
/// </summary>
public class DictionarySave<TKey, TValue> : Dictionary<TKey, TValue>
{
	public new TValue this[TKey _key]
	{
		get
		{
			TValue value;
			this.TryGetValue(_key, out value);
			return value;
		}
		set
		{
			base[_key] = value;
		}
	}
}

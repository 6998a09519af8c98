using System.Collections.Generic;

/// <summary>
/// Multi key dictionary. Can be used by specifying multi key Dictionary and Value key Dictionary for example MultiKeyDictionary<cmdId, factoryId, UpdateDictionary> LastValueUpdates = new MultiKeyDictionary<cmdId, factoryId, UpdateDictionary>();
/// </summary>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	/// <summary>
	/// Gets the <see cref="Dictionary{TKey,TValue}"/> with the specified key.
	/// </summary>
	/// <param name="key">Key.</param>
	public new Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			if (!ContainsKey(key))
			{
				Add(key, new Dictionary<T2, T3>());
			}
			Dictionary<T2, T3> dictionary;
			TryGetValue(key, out dictionary);
			return dictionary;
		}
	}

	/// <summary>
	/// Determines whether this instance contains the key pair 1 and key 2.
	/// </summary>
	/// <returns><c>true</c>, if key was contained, <c>false</c> otherwise.</returns>
	/// <param name="key1">Key.</param>
	/// <param name="key2">Key2.</param>
	public bool ContainsKey(T1 key1, T2 key2)
	{
		Dictionary<T2, T3> dictionary;
		// Unlike the indexer, this adds nothing for a missing key1. A null key1 throws.
		TryGetValue(key1, out dictionary);
		if (dictionary == null)
			return false;
		return dictionary.ContainsKey(key2);
	}
}

using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// A generic store keyed by TKey. INodeMap specialises it to map sequences to flagged lists.
	/// </summary>
	interface IKeyedCollection<TKey, TValue>
	{
		void Set(TKey key, TValue value);

		TValue Get(TKey key);

		ICollection<TValue> GetValues();

		ICollection<TKey> GetKeys();

		void Clear();
    }
}

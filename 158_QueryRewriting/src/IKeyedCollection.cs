/*
 * Generic key-to-value map contract with put, get, key and value views, clear and an emptiness
 * check.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IKeyedCollection<TKey, TValue>
	{
		void Put222(TKey key, TValue value);

		TValue GetByKey222(TKey key);

		ICollection<TValue> GetValues();

		ICollection<TKey> GetKeys();

		void Clear();

		bool IsEmpty();
	}
}

namespace dvo160b {
	using System.Collections.Generic;

	/// <summary>
	/// A typed map, used for the daemon's database connection strings.
	/// </summary>
	internal class TypedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		/// <summary>
		/// Sets the value of a key, replacing an earlier one.
		/// </summary>
		internal void Put(TKey key, TValue value)
		{
			this[key] = value;
		}

		/// <summary>
		/// Returns the value of a key.
		/// </summary>
		internal TValue Get(TKey key)
		{
			return this[key];
		}
	}

}

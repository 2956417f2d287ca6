/*
 * Restricts the eviction cache to string keys that are compared after lower-casing, and rejects
 * null or empty keys so they are never stored or found.
 */
using System;

namespace fpp220m
{
    ///<summary>A cache keyed by case-insensitive, non-empty strings.</summary>
	internal class Bou<TValue> : Boo<string, TValue>
	{
		public Bou(int capacity) : base(capacity) { }

		protected internal override string ll(string key)
		{
			string normalized = key == null ? null : key.ToLower();
			return normalized;
		}

		protected internal override bool lS(string key)
		{
			bool valid = key != null && key.Length > 0;
			return valid;
		}
	}
}

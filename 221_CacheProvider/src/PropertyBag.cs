/*
 * Collects settings keyed by PropertyKey and hands itself to SettingValues through Build. With
 * keeps the first value stored for a key, so With(k, a).With(k, b) leaves a.
 */
using CacheProvider;

namespace CacheProvider
{
	internal class PropertyBag
	{
		public PropertyBag With(PropertyKey key, object value)
		{
			this.SetIfMissing(key, value);
			return this;
		}

		public bool GetBool(PropertyKey key)
		{
			return this.GetBoolOr(key, false);
		}

		/// <summary>
		/// Returns fallback when the key is missing or its value is not a bool.
		/// </summary>
		public bool GetBoolOr(PropertyKey key, bool fallback)
		{
			object value = this.Find(key);
			if (value is bool)
			{
				return (bool)value;
			}
			return fallback;
		}

		public SettingValues Build()
		{
			return new SettingValues(this);
		}

		private void SetIfMissing(PropertyKey key, object value)
		{
			if (!this.values.ContainsKey(key))
			{
				this.values.I(key, value);
			}
		}

		private object Find(PropertyKey key)
		{
			if (this.values.ContainsKey(key))
			{
				return this.values.Q(key);
			}
			return null;
		}

		private LookupTable<PropertyKey, object> values = new LookupTable<PropertyKey, object>();
	}
}

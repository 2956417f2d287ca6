/*
 * Stores values keyed by VisitKind in a SynchronizedTable and reads booleans back with a fallback
 * default. BeginScope wraps this store in a new Configuration.
 */
using System;

namespace QueryEngine {
	/**
	 * <p>A set of properties keyed by kind; the first value set
	 * for a key is kept.</p>
	 */
	class ValueStore {
        private SynchronizedTable<VisitKind, Object> properties =
            new SynchronizedTable<VisitKind, Object>();

		/// <summary>
		/// Returns this so calls can chain. For example, SetDefault(k, true).SetDefault(k, false)
		/// leaves true, because setProperty skips a key that is already present.
		/// </summary>
		public ValueStore SetDefault(VisitKind argument, Object value) {
			setProperty(argument, value);
			return this;
		}

		public bool GetBool(VisitKind argument) {
			return GetBoolOr(argument, false);
		}

		/// <summary>
		/// A missing key, or a value that is not a bool, gives defaultValue, so a string "true"
		/// stored under a key still returns the default.
		/// </summary>
		public bool GetBoolOr(VisitKind argument, bool defaultValue) {
			object obj = getProperty(argument);
            if (obj is bool) {
                return (bool)obj;
            } else {
                return defaultValue;
            }
		}

		public Configuration BeginScope() {
			Configuration setOfProperty = new Configuration(this);
			return setOfProperty;
		}

		private void setProperty(VisitKind argument, Object value) {
			if (!(properties.ContainsKey(argument))) {
				properties.Swap(argument, value);
			}
		}

		private Object getProperty(VisitKind argument) {
			Object value = null;
			if (properties.ContainsKey(argument)) {
				value = properties.GetItem(argument);
			}
			return value;
		}
	}
}

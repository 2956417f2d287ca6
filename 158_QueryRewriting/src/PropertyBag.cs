/*
 * Stores one object per ConnectionFlag and reads it back as a string, string array, bool, int or
 * plain object. Each typed getter falls back to a default when the flag is absent or holds a value
 * of another type. WithProperty keeps the first value given for a flag, while CopyTo brings in the
 * entries of another bag.
 */
using QueryRewriting;

namespace QueryRewriting {
    /// <summary>
    /// Typed access to values stored per connection flag.
    /// </summary>
    internal class PropertyBag {
        private LookupTable<ConnectionFlag, object> values = new LookupTable<ConnectionFlag, object>();

        public PropertyBag WithProperty(ConnectionFlag flag, object value) {
            // Existing entries are not replaced, so a second WithProperty for the same flag is
            // ignored.
            this.AddIfAbsent(flag, value);
            PropertyBag bag = this;
            return bag;
        }

        public string GetString(ConnectionFlag flag) {
            string text = this.GetStringOr(flag, "");
            return text;
        }

        public string GetStringOr(ConnectionFlag flag, string defaultValue) {
            object value = this.Find(flag);
            string text;
            // A string array is joined with commas through StringUtil.aW; any other type, or null,
            // gives the default.
            if (value is string) {
                text = (string)value;
            } else if (value is string[]) { 
                text = StringUtil.aW(",", (string[])value, true); }
            else {
                text = defaultValue;
            }
            return text;
        }

        public string[] GetStringArray(ConnectionFlag flag) {
            // Creates a new empty array on each call where the flag holds no string array.
            string[] items = this.GetStringArrayOr(flag, new string[0]);
            return items;
        }

        public string[] GetStringArrayOr(ConnectionFlag flag, string[] defaultValue) {
            object value = this.Find(flag);
            string[] items;
            bool isOther = !(value is string[]);
            if (!isOther) {
                items = (string[])value;
            } else {
                items = defaultValue;
            }
            return items;
        }

        public bool GetBool(ConnectionFlag flag) {
            bool result = this.GetBoolOr(flag, false);
            return result;
        }

        public bool GetBoolOr(ConnectionFlag flag, bool defaultValue) {
            object value = this.Find(flag);
            bool result;
            // Only a boxed bool counts; the string "true" gives the default.
            bool isBool = value is bool;
            if (isBool) {
                result = (bool)value;
            } else {
                result = defaultValue;
            }
            return result;
        }

        public int GetInt(ConnectionFlag flag) {
            // A missing or non-int value gives -1.
            int result = this.GetIntOr(flag, -1);
            return result;
        }

        public int GetIntOr(ConnectionFlag flag, int defaultValue) {
            object value = this.Find(flag);
            int result;
            // Only an exact boxed int counts; a stored long or short gives the default.
            bool isInt = value is int;
            if (isInt) {
                result = (int)value;
            } else {
                result = defaultValue;
            }
            return result;
        }

        public object GetObject(ConnectionFlag flag) {
            object value = this.Find(flag);
            return value;
        }

        public void CopyTo(PropertyBag source) {
            // Copies every entry of the given bag into this one through LookupTable.j; the
            // argument is the bag being read.
            IStreamSource keys = StringUtil.Ak<ConnectionFlag, object>(source.values);
            while (keys.cb()) {
                ConnectionFlag key = (ConnectionFlag)keys.cI();
                this.values.j(key, source.values.t(key));
            }
        }

        private void AddIfAbsent(ConnectionFlag flag, object value) {
            bool exists = this.values.ContainsKey(flag);
            if (!exists) {
                this.values.j(flag, value);
            }
        }

        /// <summary>
        /// An absent flag gives null, which the typed getters turn into their defaults.
        /// </summary>
        private object Find(ConnectionFlag flag) {
            object value;
            bool exists = this.values.ContainsKey(flag);
            if (exists) {
                value = this.values.t(flag);
            } else {
                value = null;
            }
            return value;
        }
    }
}

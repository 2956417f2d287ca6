/*
 * Maps RFi options to values. The first value set for an option wins, and the typed getters fall
 * back to a default when the stored value is missing or of another type. ToSettings reads a fixed
 * selection of options into an OptionSettings.
 */
namespace draleRex {

    internal class OptionSet
    {
        private RhF<RFi, object> values = new RhF<RFi, object>();

        /// <summary>
        /// Returns this for chaining; With(o, "a").With(o, "b") keeps "a" because AddIfAbsent skips
        /// options already present.
        /// </summary>
        public OptionSet With(RFi option, object value)
        {
            this.AddIfAbsent(option, value);
            return this;
        }

        public string GetString(RFi option)
        {
            return this.GetString(option, "");
        }

        public string GetString(RFi option, string defaultValue)
        {
            object value = this.Lookup(option);

            if (value is string) {
                return (string)value;
            }

            // A string[] stored under an option is passed to LE.Bi with "," and true, so GetString
            // also answers for list options.
            if (value is string[]) {
                return LE.Bi(",", (string[])value, true);
            }

            return defaultValue;
        }

        public string[] GetStrings(RFi option)
        {
            return this.GetStrings(option, new string[0]);
        }

        public string[] GetStrings(RFi option, string[] defaultValue)
        {
            object value = this.Lookup(option);

            if (value is string[]) {
                return (string[])value;
            }

            return defaultValue;
        }

        public bool GetBool(RFi option)
        {
            return this.GetBool(option, false);
        }

        public bool GetBool(RFi option, bool defaultValue)
        {
            object value = this.Lookup(option);

            if (value is bool) {
                return (bool)value;
            }

            return defaultValue;
        }

        public int GetInt(RFi option)
        {
            return this.GetInt(option, -1);
        }

        public int GetInt(RFi option, int defaultValue)
        {
            object value = this.Lookup(option);

            // Only a boxed int matches; a stored long such as 5L fails the is test and gives the
            // default, which is -1 in the one-argument overload.
            if (value is int) {
                return (int)value;
            }

            return defaultValue;
        }

        public object Get(RFi option)
        {
            return this.Lookup(option);
        }

        public object Get(RFi option, object defaultValue)
        {
            object value = this.Lookup(option);
            // An option stored with a null value also yields the default here.
            return value == null ? defaultValue : value;
        }

        public OptionSettings ToSettings()
        {
            return new OptionSettings(this);
        }

        private void AddIfAbsent(RFi option, object value)
        {
            if (!this.values.ContainsKey(option)) {
                this.values.d(option, value);
            }
        }

        private object Lookup(RFi option)
        {
            if (this.values.ContainsKey(option)) {
                return this.values.u(option);
            }

            return null;
        }

    }

}

/*
 * Name/value pair with an enabled flag; only the value can change after construction.
 */
namespace fn220P
{
    internal class NameValueItem
    {
        private string name;

        private string value;

        private bool enabled;

        /// <summary>
        /// Defaults to an empty name and value, enabled.
        /// </summary>
        public NameValueItem() : this("", "", true)
        {
        }

        public NameValueItem(string name, string value) : this(name, value, true)
        {
        }

        /// <summary>
        /// enabled is true unless this three-argument form is called with false.
        /// </summary>
        public NameValueItem(string name, string value, bool enabled)
        {
            this.name = name;
            this.value = value;
            this.enabled = enabled;
        }

        public string GetName()
        {
            return name;
        }

        public string GetValue()
        {
            return value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }
    }
}

/*
 * String property with type "string", an optional format, an enum list and a default value.
 */
namespace fn220P
{
    internal class StringProperty : AbstractProperty, Iuz
    {
        protected internal kty<string> enumValues;

        protected internal string defaultValue;

        public StringProperty() : this((string)null)
        {
        }

        protected internal string pattern = null;

        public StringProperty(string format)
        {
            this.type = "string";
            this.format = format;
        }

        public void SetEnum(kty<string> value)
        {
            this.enumValues = value;
        }

        /// <summary>
        /// Stores the default text as given, whereas BooleanProperty's wV parses it.
        /// </summary>
        public void wV(string value)
        {
            this.defaultValue = value;
        }
    }
}

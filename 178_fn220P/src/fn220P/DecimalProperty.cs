/*
 * Numeric property with type "number"; subclasses pass a fixed format, and the parameterless form
 * uses null.
 */
namespace fn220P
{
    internal class DecimalProperty : AbstractNumericProperty
    {
        public DecimalProperty() : this((string)null)
        {
        }

        public DecimalProperty(string format)
        {
            this.type = "number";
            this.format = format;
        }
    }
}

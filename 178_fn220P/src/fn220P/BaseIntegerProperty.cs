/*
 * Integer property with type "integer" and an optional format; the parameterless constructor
 * leaves the format null.
 */
namespace fn220P
{
    internal class BaseIntegerProperty : AbstractNumericProperty
    {
        public BaseIntegerProperty() : this((string)null)
        {
        }

        public BaseIntegerProperty(string format)
        {
            this.type = "integer";
            this.format = format;
        }
    }
}

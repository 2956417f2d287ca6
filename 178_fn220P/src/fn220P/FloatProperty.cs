/*
 * A "number" property fixed to the "float" format.
 */
namespace fn220P
{
    internal class FloatProperty : DecimalProperty
    {
        public FloatProperty() : base("float")
        {
        }
    }
}

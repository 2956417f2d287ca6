/*
 * A "number" property fixed to the "double" format.
 */
namespace fn220P
{
    internal class DoubleProperty : DecimalProperty
    {
        public DoubleProperty() : base("double")
        {
        }
    }
}

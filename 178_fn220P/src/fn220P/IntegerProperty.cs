/*
 * Integer property with the "int32" format.
 */
namespace fn220P
{
    internal class IntegerProperty : BaseIntegerProperty
    {
        public IntegerProperty() : base("int32")
        {
        }
    }
}

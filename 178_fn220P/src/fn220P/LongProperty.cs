/*
 * Integer property with the "int64" format.
 */
namespace fn220P
{
    internal class LongProperty : BaseIntegerProperty
    {
        public LongProperty() : base("int64")
        {
        }
    }
}

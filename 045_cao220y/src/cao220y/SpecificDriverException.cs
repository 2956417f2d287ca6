/*
 * Adds no members to DriverException, so any handler catching DriverException also catches this
 * type.
 */
namespace cao220y
{
    internal class SpecificDriverException : DriverException
    {
        public SpecificDriverException(string first, string second) : base(first, second) { }
    }
}

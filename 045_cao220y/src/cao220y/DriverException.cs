/*
 * Derives from tmi and passes both constructor strings unchanged to the base constructor.
 */
namespace cao220y
{
    internal class DriverException : tmi
    {
        public DriverException(string first, string second) : base(first, second) { }
    }
}

/*
 * Defines a sealed item type that passes its key and value straight to its base constructor.
 */
namespace eg220n
{
    internal sealed class CalendarItem : cXD
    {
        public CalendarItem(string key, string value) : base(key, value)
        {
        }
    }
}

/*
 * Property for date values; both constructors set the type to "datetime", and the second also
 * stores the given format.
 */
namespace fn220P
{
    internal class DateProperty : AbstractProperty, Iuz
    {
        public DateProperty()
        {
            this.type = "datetime";
        }

        public DateProperty(string format)
        {
            this.type = "datetime";
            this.format = format;
        }
    }
}

/*
 * Date-time property; its type is "datetime", and the optional format is kept as given (null by
 * default).
 */
namespace fn220P
{
    internal class DateTimeProperty : AbstractProperty, Iuz
    {
        public DateTimeProperty()
        {
            this.type = "datetime";
        }

        public DateTimeProperty(string format)
        {
            this.type = "datetime";
            this.format = format;
        }
    }
}

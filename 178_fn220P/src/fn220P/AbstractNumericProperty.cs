/*
 * Common base for the numeric property kinds; it adds nothing but a shared static character array.
 */
namespace fn220P
{
    internal abstract class AbstractNumericProperty : AbstractProperty, Iuz
    {
        internal static char[] characters;

        protected AbstractNumericProperty()
        {
        }
    }
}

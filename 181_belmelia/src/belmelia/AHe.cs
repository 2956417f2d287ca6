/*
 * Declares AHe as a QxI subclass with only an empty public constructor.
 */
namespace belmelia
{
    internal class AHe : QxI
    {
        public AHe()
        {
        }
    }
}

/*
 * An internal class with nothing but an empty public constructor.
 */
namespace QueryRewriting
{

    internal class LegacyLoader
    {
        public LegacyLoader()
        {
        }
    }
}

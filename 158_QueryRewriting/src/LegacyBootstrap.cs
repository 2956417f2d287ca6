/*
 * Declares an internal class whose only member is an empty public constructor.
 */
namespace QueryRewriting
{

    internal class LegacyBootstrap
    {
        public LegacyBootstrap()
        {
        }
    }
}

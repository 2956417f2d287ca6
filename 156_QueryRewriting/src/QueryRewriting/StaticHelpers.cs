/*
 * Declares a memberless class whose private constructor blocks creating instances.
 */
namespace QueryRewriting
{
    class StaticHelpers
    {
        private StaticHelpers() { }
    }
}

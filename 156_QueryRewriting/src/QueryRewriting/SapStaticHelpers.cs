/*
 * Has only a private constructor, so it cannot be created from outside.
 */
namespace QueryRewriting
{
    internal class SapStaticHelpers
    {
        private SapStaticHelpers() 
        {
        }
    }
}

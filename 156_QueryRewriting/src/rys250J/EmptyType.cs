/*
 * Declares a class with no members beyond a public parameterless constructor.
 */
namespace rys250J
{
    internal class EmptyType
    {
        public EmptyType()
        {
        }
    }
}

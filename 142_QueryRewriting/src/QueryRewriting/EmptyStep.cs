/*
 * An empty class with a parameterless constructor and no state.
 */
namespace QueryRewriting
{
    internal class EmptyStep
    {
        public EmptyStep()
        {
        }
    }
}

/*
 * Holds an immutable pairing of a DataValue with an IAliased value, fixed at construction and read
 * back through Left and Right.
 */
namespace Archiving
{
    #pragma warning disable
    internal sealed class ContextPair
    {
        private readonly DataValue left;
        private readonly IAliased right;

        public ContextPair(DataValue leftValue, IAliased rightValue)
        {
            left = leftValue;
            right = rightValue;
        }

        public DataValue Left()
        {
            return left;
        }

        public IAliased Right()
        {
            return right;
        }
    }
}

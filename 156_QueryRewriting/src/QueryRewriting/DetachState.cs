/*
 * Value built with D(23) whose CloseError turns k(0) into an ErrorCondition, or null.
 */
namespace QueryRewriting
{
    internal sealed class DetachState : EncodedValue
    {
        public ErrorCondition CloseError()
        {
            return ErrorCondition.FromFrame(k(0));
        }

        public DetachState()
        {
            W(EncodedValue.D(23L));
            c(192);
        }
    }
}

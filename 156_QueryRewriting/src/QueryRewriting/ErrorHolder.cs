/*
 * Value built with D(24) that carries one ErrorCondition with index 0, passed in by SetCloseError
 * and returned as a new ErrorCondition by CloseError.
 */
namespace QueryRewriting
{
    internal sealed class ErrorHolder : EncodedValue
    {
        public void SetCloseError(ErrorCondition g)
        {
            c(g, 0);
        }

        public ErrorCondition CloseError()
        {
            return ErrorCondition.FromFrame(k(0));
        }

        public ErrorHolder()
        {
            W(EncodedValue.D(24L));
            c(192);
        }
    }
}

/*
 * ErrorHandler whose Fail and Close do nothing, so failures are ignored.
 */
namespace DataProvider
{
    internal class NullErrorHandler : ErrorHandler
    {
        public override void Fail(string message)
        {
        }
        public override void Close()
        {
        }
    }
}

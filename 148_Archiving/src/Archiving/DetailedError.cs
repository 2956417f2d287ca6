/*
 * Declares a sealed LogException subtype that passes its code and message straight to the base.
 */
namespace Archiving
{
    internal sealed class DetailedError : LogException
    {
        public DetailedError(string code, string message) : base(code, message)
        {
        }
    }
}

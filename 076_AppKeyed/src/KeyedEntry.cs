/*
 * Declares a sealed subclass whose constructor passes its code and message to the base constructor
 * unchanged.
 */
namespace App.Keyed
{
    internal sealed class KeyedEntry : ExceptionFormatter
    {
        public KeyedEntry(int code, string message) : base(code, message)
        {
        }
    }
}

/*
 * Defines a sealed RfcException subclass that adds nothing beyond its constructor.
 */
namespace App.Records
{
    internal sealed class NamedRecord : RfcException
    {

        /// <summary>
        /// Both code and message pass unchanged to the base constructor.
        /// </summary>
        public NamedRecord(int code, string message) : base(code, message)
        {

        }

    }
}

/*
 * Sealed subclass that only forwards an integer code and message to Xha's constructor.
 */
namespace rro150c
{
	internal sealed class CodedMessage : Xha
    {
        public CodedMessage(int code, string message) : base(code, message)
        {
        }
    }
}

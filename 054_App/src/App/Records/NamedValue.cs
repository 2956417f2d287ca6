/*
 * Declares a sealed subclass that only forwards a code and message to its base constructor.
 */
namespace App.Records
{
	internal sealed class NamedValue : MailChimpException
	{
		public NamedValue(string code, string message) : base(code, message)
		{
		}
	}
}

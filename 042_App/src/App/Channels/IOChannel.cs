/*
 * Declares a sealed subclass that only forwards an integer code and message to
 * SecureChannelException's constructor.
 */
namespace App.Channels
{
	internal sealed class IOChannel : SecureChannelException
	{
		public IOChannel(int code, string message) : base(code, message)
		{
		}
	}
}

/*
 * Pushes each percentage step of InputStream consumption that has been reached since the previous
 * call.
 */
using System.IO;

namespace Ciphers
{
	internal sealed partial class Base64Encoder : QueryConfigurator
	{
		private void UpdateProgress()
		{
			// A zero Ⴐ would divide by zero below, and a zero Ⴅ would keep the loop condition true
			// forever.
			if (!contentHolder.Ⴈ || contentHolder.Ⴅ == 0 || contentHolder.Ⴐ == 0)
			{
				return;
			}
			try
			{
				int percent = (contentHolder.Ⴐ - InputStream.Available()) * 100 / contentHolder.Ⴐ;
				// For example, percent 75, Ⴅ 25 and Ⴓ 1 push 25, 50 and 75, leaving Ⴓ at 4.
				while (percent >= contentHolder.Ⴅ * contentHolder.Ⴓ)
				{
					PushByte(contentHolder.Ⴅ * contentHolder.Ⴓ);
					contentHolder.Ⴓ++;
				}
			}
			catch (IOException)
			{
				throw new TextCodecException(5, ContextHolder.DecodeString(110438880, 4, typeof(ResourceProvider.CompositeEntry)));
			}
		}
	}
}

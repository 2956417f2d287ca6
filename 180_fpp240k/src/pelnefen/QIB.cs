/*
 * Runs one step of a token exchange: a null or empty token makes the credentials produce output
 * through Qrx.Q, and any other token is handed to the credentials' Dj, with an empty array
 * returned.
 */
using pelnefen;

namespace pelnefen
{
	internal sealed class QIB : QIO
	{
		public override byte[] tw(byte[] token)
		{
			bool flag = token == null || token.Length == 0;
			byte[] result;
			if (flag)
			{
				result = ((Qrx)(object)C()).Q();
			}
			else
			{
				C().Dj(token);
				result = new byte[0];
			}
			return result;
		}
	}
}

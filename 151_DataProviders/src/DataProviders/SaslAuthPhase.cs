/*
 * Mutable one-byte holder for the GSSAPI client's auth phase; Create simply constructs one.
 */
using System.Security;

namespace DataProviders
{
	internal sealed class SaslAuthPhase
	{
		private byte state;

		public SaslAuthPhase(byte value)
		{
			state = value;
		}

		public byte GetState()
		{
			return state;
		}

		public void SetState(byte value)
		{
			state = value;
		}

		public static SaslAuthPhase Create(byte value)
		{
			return new SaslAuthPhase(value);
		}
	}
}

/*
 * Mutable one-byte holder for the exchange step, used by both SASL clients; Create simply
 * constructs one.
 */
using System.Security;

namespace DataProviders
{
	internal class SaslStep
	{
		private byte state;

		public SaslStep(byte value)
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

		public static SaslStep Create(byte value)
		{
			return new SaslStep(value);
		}
	}
}

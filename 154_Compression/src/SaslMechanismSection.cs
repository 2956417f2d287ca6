/*
 * Builds a value with number 65 that has three fields set by index: a mechanism at 0, an initial
 * response byte array at 1 and a hostname at 2. There are no getters.
 */
namespace Compression
{
	internal sealed class SaslMechanismSection : AmqpValue
	{
		public SaslMechanismSection()
		{
			m(AmqpValue.l(65L));
			T(192);
		}

		public void SetMechanism(string value)
		{
			w(AmqpValue.o(value), 0);
		}

		public void SetInitialResponse(byte[] value)
		{
			w(AmqpValue.j(value), 1);
		}

		public void SetHostname(string value)
		{
			w(AmqpValue.i(value), 2);
		}
	}
}

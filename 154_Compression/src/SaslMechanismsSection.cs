/*
 * A value fixed to number 112, which MessageTransfer uses for the section with that number.
 */
namespace Compression
{
	internal sealed class SaslMechanismsSection : AmqpValue
	{
		public SaslMechanismsSection()
		{
			this.m(AmqpValue.l(112L));
			this.T(192);
		}
	}
}

/*
 * Tag 30 value packet whose description decodes feature bits from the first value byte.
 */
namespace QueryRewriting
{
	internal sealed class Features : ValuePacket
	{
		public Features()
		{
			SetTagWithFlag(30, 4, false);
			indentDepth = 3;
		}

		public override string ToString()
		{
			base.ToString();
			byte[] array = this.StartReading();
			if (array != null && array.Length > 0)
			{
				descriptionBuffer.R("\r\n\t\t\tFeatures:");
				// Bits 1, 2, 4 and 8 each add their own label, so 0x09 prints [v1 SEIPD] and [v2
				// SEIPD]. Other bits and later bytes are ignored.
				if ((array[0] & 1) != 0)
				{
					descriptionBuffer.R(" [v1 SEIPD]");
				}
				if ((array[0] & 2) != 0)
				{
					descriptionBuffer.R(" [Reserved (AEAD Encrypted Data Packet (packet 20) and v5 SKESK)]");
				}
				if ((array[0] & 4) != 0)
				{
					descriptionBuffer.R(" [Reserved (v5 Public Key and 32 octets fingerprint)]");
				}
				if ((array[0] & 8) != 0)
				{
					descriptionBuffer.R(" [v2 SEIPD]");
				}
			}
			return descriptionBuffer.b();
		}
	}
}

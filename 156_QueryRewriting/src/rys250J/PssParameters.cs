/*
 * Reads and writes four optional fields, each under its own tag from 160 to 163. Fields absent on
 * decode keep their defaults, and Encode writes only the fields that differ from those defaults.
 */
namespace rys250J
{
	internal sealed class PssParameters
	{

		public void Decode(eLX reader)
		{
			reader.eD();
			while (reader.ex())
			{
				int tag = reader.N();
				reader.W(tag);
				// Tags outside 160 to 163 match no case, so nothing is stored for them.
				switch (tag)
				{
				case 160:
					HashAlgorithm = new emY();
					HashAlgorithm.G(reader);
					break;
				case 161:
					MaskGenAlgorithm = new emY();
					MaskGenAlgorithm.G(reader);
					break;
				case 162:
					SaltLength = reader.eO();
					break;
				case 163:
					TrailerField = reader.eh();
					break;
				}
				reader.ee();
			}
			reader.ec();
		}

		public void Encode(eLP writer)
		{
			writer.M();
			if (HashAlgorithm != null)
			{
				writer.P(160);
				HashAlgorithm.V(writer);
				writer.l();
			}
			if (MaskGenAlgorithm != null)
			{
				writer.P(161);
				MaskGenAlgorithm.V(writer);
				writer.l();
			}
			// 20 is the default, so a salt length of 20 is left out, and decoding that output
			// gives 20 again.
			if (SaltLength != 20)
			{
				writer.P(162);
				writer.O(SaltLength);
				writer.l();
			}
			if (TrailerField != null)
			{
				writer.P(163);
				writer.b(2, TrailerField);
				writer.l();
			}
			writer.T();
		}

		public emY HashAlgorithm = null;

		public emY MaskGenAlgorithm = null;

		public int SaltLength = 20;

		public byte[] TrailerField = null;
	}
}

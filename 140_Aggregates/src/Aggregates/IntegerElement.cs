/*
 * Writes Value through the writer's e call, and decodes at most four bytes of gas into Value as a
 * signed big-endian int.
 */
namespace Aggregates
{
	internal class IntegerElement : Asn1Element
	{
		internal int Value;

		public IntegerElement()
		{
			k = 2;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.e(this.Value, k);
		}

		protected internal override void DecodeBody()
		{
			int sVal;
			bool size = this.f <= 4;
			if (!size)
			{
				throw new Asn1Exception(446, "Error decoding.");
			}
			// Starting from -1 when the top bit is set makes the shifts sign-extend: FF 7F gives
			// -129.
			this.Value = ((gas[0] & 128) != 0) ? -1 : 0;
			sVal = 0;
			while (sVal < this.f)
			{
				this.Value = this.Value << 8 | gas[sVal] & 255;
				sVal++;
			}
		}
	}
}

namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 bit string whose first byte holds the number of unused bits.
	/// </summary>
	internal sealed class fTS : fTM
	{
		internal byte[] Y = new byte[0];

		/// <summary>
		/// Creates a new fTS.
		/// </summary>
		public fTS() : base()
		{
			// Tag 3 is BIT STRING. Y[0] must be the count of unused bits, from 0 to 7.
			d = 3;
		}

		/// <summary>
		/// Encodes the bit string data into an ASN1 object.
		/// </summary>
		/// <param name="codec">The encoder object.</param>
		public override void OY(fTr codec)
		{
			// An empty array, or a first byte greater than 7, throws during encoding.
			codec.f(Y, d);

		}

		/// <summary>
		/// Decodes an ASN1 object into the bit string data.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			// The decode applies the same first-byte rule of 0 to 7 as the encode.
			Y = codec.QB();
			U(codec);
		}
	}
}

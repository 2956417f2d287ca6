namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 numeric type.
	/// </summary>
	internal class fTw : fTM
	{
		internal int r;

		/// <summary>
		/// Creates a new ASN1 numeric object.
		/// </summary>
		public fTw()
		{
			// Tag 2 is INTEGER. The value has to fit in 4 bytes or less, because T rejects
			// anything longer.
			d = 2;
		}

		/// <summary>
		/// Encodes a specific number type.
		/// </summary>
		/// <param name="codec">The ASN1 encoder object.</param> 
		public override void OY(fTr codec)
		{
			codec.e(r, d);
		}

		/// <summary>
		/// Decodes an ASN1 numeric type.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			// The tag is checked after decoding, since the tag is only known once T has read it.
			r = codec.T();
			U(codec);
		}
	}
}

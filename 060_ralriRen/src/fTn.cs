namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 OctetString.
	/// </summary>
	internal class fTn : fTM
	{
		internal byte[] O = new byte[]{};

		/// <summary>
		/// Creates a new ASN1 oct string.
		/// </summary>
		public fTn() : base()
		{
			// Tag 4 is OCTET STRING.
			d = 4;
		}

		/// <summary>
		/// Creates a new ASN1 octet string.
		/// </summary>
		/// <param name="contents">The contents.</param>
		public fTn(byte[] contents) : this()
		{
			// The array is stored as it is and not copied, so later changes by the caller show up
			// in the encoding.
			O = contents;
		}

		/// <summary>
		/// Encodes a octet string into an ASN1 octet string object.
		/// </summary>
		/// <param name="codec">The encoder object.</param>
		public override void OY(fTr codec)
		{
			codec.n(O, d);

		}

		/// <summary>
		/// Decodes an ASN1 octet string.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			// An indefinite-length, constructed octet string comes back as its pieces joined
			// together.
			O = codec.Qk();
			U(codec);
		}
	}
}

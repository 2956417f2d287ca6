namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 OID.
	/// </summary>
	internal class fTP : fTM
	{
		// the OID in dotted form, like 1.2.840.113549...
		internal string U;

		/// <summary>
		/// Create a new ASN1 OID
		/// </summary>
		public fTP() : base()
		{
			// Tag 6 is OBJECT IDENTIFIER. U is held in dotted decimal form.
			d = 6;
		}

		/// <summary>
		/// Encodes this OID into an ASN1 format.
		/// </summary>
		/// <param name="codec">The encoder object.</param> 
		public override void OY(fTr codec)
		{
			// Non-digit characters in U act as separators. Two or fewer parts are packed into a
			// single first byte.
			codec.d(U, d);
		}

		/// <summary>
		/// Decodes this OID from ASN1.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			U = codec.Qc();
			base.U(codec);
		}
	}
}

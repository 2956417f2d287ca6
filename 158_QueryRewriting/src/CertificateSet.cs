namespace QueryRewriting
{
	/// <summary>
	/// A class representing a sequence of certificates.
	/// </summary>
	internal sealed class CertificateSet : Asn1Object
	{
		#region Internal Fields

		internal AssertionList Items = new AssertionList();

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CertificateSet()
		{
			fqj = 0x30;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Certificates are decoded until the data ends; every decoded entry is added even when
		/// incomplete.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			while(offset < data.Length)
			{
				X509Certificate certificate = new X509Certificate();
				offset = certificate.Decode(data, offset);
				Items.Add(certificate);
			}

			offset = this.Y(data, offset);

			return offset;
		}

		#endregion

		/// <summary>
		/// Every item is cast to X509Certificate, so only certificates may be put in Items.
		/// </summary>
		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			for(int index = 0; index < Items.Count; index++)
			{
				X509Certificate certificate = (X509Certificate)Items[index];
				certificate.Encode(builder);
			}
			builder.VOS(fqj);
			writer.VOm(builder.VdK());
		}
	}
}

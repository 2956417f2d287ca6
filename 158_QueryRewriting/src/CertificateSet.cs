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
		/// Certificates are decoded until the sequence ends; an entry that is not complete is not
		/// added, and the offset before it is returned so it is read again later.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			int end = h ? data.Length : offset + s;
			if(end > data.Length)
			{
				return offset;
			}
			while(offset < end)
			{
				if(h && offset + 1 < data.Length && t(data, offset) == 0 && t(data, offset + 1) == 0)
				{
					break;
				}
				X509Certificate certificate = new X509Certificate();
				int next = certificate.Decode(data, offset);
				if(!certificate.O)
				{
					return offset;
				}
				offset = next;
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

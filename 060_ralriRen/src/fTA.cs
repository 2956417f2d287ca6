using System;

namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 Bit String.
	/// </summary>
	internal class fTA : fTM
	{
		internal byte[] f = null;

		/// <summary>
		/// Creates a fTA with the ASN1 tag 2.
		/// </summary>
		public fTA() : base()
		{
			// The tag is 2, not 3, so these bytes are written as INTEGER contents. fTS handles tag
			// 3.
			d = 2;
		}

		/// <summary>
		/// Encodes this fTA into an ASN1 object.
		/// </summary>
		/// <param name="codec">The encoder object.</param> 
		public override void OY(fTr codec)
		{
			// Throws if f is still null, because n rejects null contents.
			codec.n(f, d);
		}

		/// <summary>
		/// Decodes an ASN1 object into an fTA.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			f = codec.Qk();
			U(codec);
		}
	}
}

using System;

namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 String type.
	/// </summary>
	internal sealed class fTx : fTM
	{
		internal string c = "";

		/// <summary>
		/// Create a new ASN1 string type.
		/// </summary>
		public fTx() : base()
		{
			// The default tag is 23, but decoding takes the tag it finds. Any string tag is
			// accepted here and no check is made.
			d = 23;
		}

		/// <summary>
		/// Encodes this type into an ASN1 format.
		/// </summary>
		/// <param name="codec">The encoder object.</param> 
		public override void OY(fTr codec)
		{
			codec.n(BoE.bH(c), d);
		}

		/// <summary>
		/// Decodes this type from ASN1.
		/// </summary>
		/// <param name="codec">The ASN1 data.</param>
		public override void Ob(fTr codec)
		{
			c = BoE.n(codec.Qk());
			// Takes the decoded tag so that encoding again uses the same string type.
			d = codec.k();
		}
	}
}

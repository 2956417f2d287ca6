namespace QueryRewriting
{
	/// <summary>
	/// A class writing an algorithm object identifier followed by data
	/// encoded as a bit string.
	/// </summary>
	internal sealed class NamedAlgorithm : Asn1Object
	{
		#region Public Data
		internal string Oid;
		internal byte[] Data;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public NamedAlgorithm()
		{
			fqj = 0x30;
		}
		#endregion

		/// <summary>
		/// The Vdn and Vdg calls appear to open and close nested structures around the OID and the
		/// bit string; they must stay balanced.
		/// </summary>
		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			builder.Vdn();
			builder.Vdn();
			builder.VUT(this.Oid);
			builder.Vdg();
			builder.RU(this.Data, 3);
			builder.Vdg();
			writer.VOm(builder.VdK());
		}
	}
}

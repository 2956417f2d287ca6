namespace ralriRen
{
	/// <summary>
	/// Represents an ASN1 sequence.
	/// </summary>
	internal class fTH : fTM
	{
		/// <summary>
		/// Creates an ASN1 sequence.
		/// </summary>
		public fTH() : base() {}
	}
}

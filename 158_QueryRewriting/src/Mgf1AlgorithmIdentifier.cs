namespace QueryRewriting
{
	/// <summary>
	/// The MGF1 mask generation algorithm identifier, whose parameter is
	/// a hash algorithm identifier defaulting to SHA-1.
	/// </summary>
	internal sealed class Mgf1AlgorithmIdentifier : AlgorithmIdentifier
	{
		#region Local Variables
		internal DigestAlgorithmIdentifier HashAlgorithm = new DigestAlgorithmIdentifier();
		#endregion

		#region Constructors
		/// <summary>
		/// The hash parameter is turned off so the SHA-1 default is written without parameters.
		/// </summary>
		public Mgf1AlgorithmIdentifier()
		{
			e.u = "1.2.840.113549.1.1.8";
			// The parameter field refers to HashAlgorithm itself, so changing its OID changes the
			// encoded parameter.
			this.hnw = this.HashAlgorithm;
			this.HashAlgorithm.hnw.t(false);
			this.HashAlgorithm.e.u = "1.3.14.3.2.26";
		}
		#endregion
	}
}

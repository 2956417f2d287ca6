namespace rcp220p 
{
	/// <summary>
	/// Holds the prepared statement id and the parameter descriptions, by position.
	/// </summary>
	internal sealed class FNR
	{
		// Parameters supplied to the request.
		public readonly FRb[] w;

		// The prepared statement identifier.
		public readonly byte[] cth;

		public FNR(FRb[] parameters, byte[] statementId)
		{
			w   = parameters;
			cth = statementId;
		}
	}
}

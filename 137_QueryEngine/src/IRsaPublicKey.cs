namespace QueryEngine {
	/// <summary>
	/// Public exponent alongside the modulus.
	/// </summary>
	internal interface IRsaPublicKey : QueryEngine.KeyPairInfo, QueryEngine.IEncodable, QueryEngine.IHasModulus {
		QueryEngine.DerInteger GetPublicExponent();
	}
}

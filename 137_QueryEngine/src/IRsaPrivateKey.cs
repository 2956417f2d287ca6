namespace QueryEngine {
	/// <summary>
	/// RSA private key components, each a DER integer.
	/// </summary>
	internal interface IRsaPrivateKey : QueryEngine.IRsaPublicKey, QueryEngine.KeyPairInfo, QueryEngine.IEncodable, QueryEngine.IHasModulus {
		QueryEngine.DerInteger GetPrivateExponent();
		QueryEngine.DerInteger GetPrime1();
		QueryEngine.DerInteger GetPrime2();
		QueryEngine.DerInteger GetExponent1();
		QueryEngine.DerInteger GetExponent2();
		QueryEngine.DerInteger GetCoefficient();
	}
}

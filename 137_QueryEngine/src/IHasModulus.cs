/*
 * Provides a modulus as a DerInteger.
 */
namespace QueryEngine {
	internal interface IHasModulus {
		QueryEngine.DerInteger GetModulus();
	}
}

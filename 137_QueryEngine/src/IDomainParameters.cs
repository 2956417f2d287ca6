/*
 * Supplies three DerInteger values, one from each getter.
 */
namespace QueryEngine {
	internal interface IDomainParameters {
		QueryEngine.DerInteger GetP();
		QueryEngine.DerInteger GetQ();
		QueryEngine.DerInteger GetG();
	}
}

/*
 * Returns the domain parameters attached to an object.
 */
namespace QueryEngine {
	internal interface IHasParameters {
		QueryEngine.IDomainParameters GetParameters();
	}
}

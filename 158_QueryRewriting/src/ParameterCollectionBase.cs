/*
 * Adds nothing to DbParameterCollection; it only gives parameter collections a shared base type.
 */
namespace QueryRewriting
{
	using System.Data.Common;

	public abstract class ParameterCollectionBase : DbParameterCollection {
		protected ParameterCollectionBase() {
		}
	}
}

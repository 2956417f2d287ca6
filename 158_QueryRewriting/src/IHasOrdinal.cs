/*
 * Exposes one int ordinal, with the same shape as IOrdinalProvider.
 */
namespace QueryRewriting {
	internal interface IHasOrdinal
	{
		int GetOrdinal();
	}
}

/*
 * Exposes one int ordinal; ICommandParameters and IParameterBinding inherit it.
 */
namespace QueryRewriting {
	internal interface IOrdinalProvider
	{
		int GetOrdinal();
	}
}

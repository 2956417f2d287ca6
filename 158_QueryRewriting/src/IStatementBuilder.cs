/*
 * Builds a string from a record and columns, and exposes its statement.
 */
namespace QueryRewriting {
	internal interface IStatementBuilder
	{
		string Build(IStringList record, string[] columns);

		string GetStatement();
	}
}

/*
 * Builds a string from a record, with or without column names, and exposes a prefix and a suffix.
 */
namespace QueryRewriting {
	internal interface ICommandBuilder
	{
		string Build(IStringList record, string[] columns);

		string Build(IStringList record);

		string GetPrefix();

		string GetSuffix();
	}
}

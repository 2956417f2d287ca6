/*
 * SQLite dialect with no options object, passing NameCaseOptions.P.T() to z; CreateDialect returns
 * a new instance each call.
 */
namespace DataProvider;


internal sealed class SqliteDialect : IdentifierFormatter
{
	public SqliteDialect()
		: base(null)
	{
		z(NameCaseOptions.P.T());
	}

	public override string GetProviderName()
	{
		string text = "Sqlite";
		return text;
	}

	public override IdentifierFormatter CreateDialect()
	{
		IdentifierFormatter formatter = new SqliteDialect();
		return formatter;
	}
}

/*
 * MySQL dialect built on a MySqlAuthenticator, passing NameCaseOptions.cjf.T() to z during
 * construction.
 */
namespace DataProvider;


internal sealed class MySqlDialect : IdentifierFormatter
{
	public MySqlDialect()
		: base(new MySqlAuthenticator())
	{
		z(NameCaseOptions.cjf.T());
	}

	public override string GetProviderName()
	{
		string text = "MySQL";
		return text;
	}

	public override IdentifierFormatter CreateDialect()
	{
		// Each call yields a separate instance.
		IdentifierFormatter formatter = new MySqlDialect();
		return formatter;
	}
}

/*
 * Oracle dialect built on an OracleOptions object, passing NameCaseOptions.cjg.T() to z during
 * construction.
 */
namespace DataProvider;


internal sealed class OracleDialect : IdentifierFormatter
{
	public OracleDialect()
		: base(new OracleOptions())
	{
		z(NameCaseOptions.cjg.T());
	}

	public override string GetProviderName()
	{
		string text = "Oracle";
		return text;
	}

	public override IdentifierFormatter CreateDialect()
	{
		// Each call yields a separate instance.
		IdentifierFormatter formatter = new OracleDialect();
		return formatter;
	}
}

/*
 * Follows the same flow as ALTER but for DROP: the statement is refused when cns is set and
 * capability H is missing, and otherwise forwarded unchanged.
 */
namespace QueryEngine {
internal sealed class DropTableCommand : CommandBase
{
	protected internal override IResultSet CreateCommand()
	{
		DbCommandRequest ptPart = new DbCommandRequest(this.f, cno, null, null);
		IResultSet rt = this.q().CreateCommandWith(ptPart, this.X, cnn);
		return rt;
	}

	protected internal override void ValidateOperation()
	{
		base.ValidateOperation();

		if (cns && !R.Ij(ProviderCapabilityFlags.H))
		{
			string DropTableStatement = "DropTableStatement";
			string __st = "The provider does not allow the \"{0}\" operation.";
			throw ErrorFactory.q(DropTableStatement, __st, new object[] {"DROP"});
		}
	}
}
}

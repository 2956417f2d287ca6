/*
 * Checks that the provider allows ALTER before running, then sends the statement with its
 * parameters through CreateCommandWith and returns that result set.
 */
namespace QueryEngine {
internal sealed class AlterTableCommand : CommandBase
{
	protected internal override void ValidateOperation()
	{
		base.ValidateOperation();

		// The capability check only runs when cns is set.
		if (cns && !R.Ij(ProviderCapabilityFlags.H))
		{
			string AlterTableStatement = "AlterTableStatement";
			string __st = "The provider does not allow the \"{0}\" operation.";
			throw ErrorFactory.q(AlterTableStatement, __st, new object[] {"ALTER"});
		}
	}

	protected internal override IResultSet CreateCommand()
	{
		DbCommandRequest ptPart = new DbCommandRequest(this.f, cno, null, null);
		IResultSet rt = this.q().CreateCommandWith(ptPart, this.X, cnn);
		return rt;
	}
}
}

/*
 * Runs a query with no preparation step; the result is the select plan itself, with no
 * named-column mapping.
 */
namespace QueryEngine {
internal sealed class DirectCommand : QueryCommand
{
	protected internal override void PrepareExecution()
	{
		// NO OP
	}

	protected internal override IResultSet BuildResult()
	{
		IResultSet kqe = CreateSelectPlan();
		return kqe;
	}

	protected internal override IResultSet ApplyNamedColumns(IResultSet @in)
	{
		IResultSet rt = @in;
		return rt;
	}
}
}

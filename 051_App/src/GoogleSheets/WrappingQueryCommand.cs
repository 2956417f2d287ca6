/*
 * Runs a query through the base command, then returns its reader wrapped in a WrappedResultSet.
 */
namespace GoogleSheets {

internal sealed class WrappingQueryCommand : QueryCommandBase {

	#region Constructors

	public WrappingQueryCommand(ConnectionContext context, CommandOptions options) : base(context, options) {
	}

	#endregion

	#region Query Methods

	public override ResultSet Execute(QueryRequest request, ExecutionSettings settings) {
		// The cast throws InvalidCastException if the base result is not a DataReaderResult.
		DataReaderResult reader = (DataReaderResult)base.Execute(request, settings);
		ResultSet result = new WrappedResultSet(reader);
		return result;
	}

	#endregion
}
}

/*
 * Runs the statement through the base command, then wraps the raw result it returns in a
 * ResultSetReader for the caller.
 */
namespace SolroLinProvider {
    
    
    internal sealed class ResultSetCommand : BaseCommand {
        
        public ResultSetCommand(Connection connection, Statement statement) : 
                base(connection, statement) {
        }
        
        public override IResultSet Execute(QueryContext context, ExecutionOptions options) {
            // The cast throws InvalidCastException if the base execution returns anything other
            // than a RawResult.
            RawResult rawResult = ((RawResult)(base.Execute(context, options)
                        ));
            IResultSet resultSet = new ResultSetReader(rawResult);
            return resultSet;
        }
    }
}

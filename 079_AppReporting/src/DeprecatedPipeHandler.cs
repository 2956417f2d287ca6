/*
 * Rejects the rsb:pipe keyword: building the statement throws a ContextualError with its script
 * context, and executing it throws a FeedException, both pointing to rsb:call.
 */
namespace App.Reporting
{
	internal sealed class DeprecatedPipeHandler : ScriptStatement, IExecutable, IOutputHandler
	{
		public DeprecatedPipeHandler(ScriptContext context) : base(context) 
		{
			throw new ContextualError("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.", Context);
		}
		public override void Execute(FeedRequestBatch batch)
		{
			throw new FeedException("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.");
		}
	}
}

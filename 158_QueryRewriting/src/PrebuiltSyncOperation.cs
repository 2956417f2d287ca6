/*
 * A SyncOperation whose step is a handler supplied to the constructor instead of a new
 * ResponseCollection. No ResponseCollection is ever created here, so ExecuteForResultWithRetry
 * returns a fresh empty list, Finish does nothing, and outputs stay with the supplied handler.
 */
namespace QueryRewriting
{
	internal sealed class PrebuiltSyncOperation : SyncOperation
	{
		private readonly IOperationHandler handler;
		public PrebuiltSyncOperation(QueryFactory host, IFileSystemView target, object source, ColumnEncodings options, IOperationHandler handler) : base(host, target, source, options)
		{
			this.handler = handler;
		}
		protected internal override IOperationHandler CreateStep()
		{
			IOperationHandler result = this.handler;
			return result;
		}
		public override ValueList<IStringList> ExecuteForResultWithRetry()
		{
			ValueList<IStringList> result = new ValueList<IStringList>();
			return result;
		}
		public override void Finish()
		{
		}
	}
}

/*
 * Holds the host, target, source and options shared by sync operations, and leaves running, result
 * collection and cleanup to subclasses. Context is read from Host.r() once in the constructor, so
 * host must not be null. GetContext returns that captured value rather than asking the host again.
 */
namespace QueryRewriting
{
	internal abstract class SyncOperationBase : IRowProvider, IOperation
	{
		protected internal DataConnection Context;
		protected internal QueryFactory Host;
		protected internal IFileSystemView Target;
		protected internal object Source;
		protected internal ColumnEncodings Options;
		public abstract void ExecuteWithRetry();
		public abstract ValueList<IStringList> ExecuteForResultWithRetry();
		public abstract void Finish();
		protected internal SyncOperationBase(QueryFactory host, IFileSystemView target, object source, ColumnEncodings options)
		{
			this.Target = target;
			this.Source = source;
			this.Options = options;
			this.Host = host;
			this.Context = this.Host.r();
		}
		public DataConnection GetContext()
		{
			DataConnection result = this.Context;
			return result;
		}
	}
}

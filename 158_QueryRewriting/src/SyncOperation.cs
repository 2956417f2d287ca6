/*
 * Runs a sync for a source given either as an IPathProvider or as a string that Host.E resolves to
 * a ConfigEntry. Before running, it attaches to the target a ChangeCollectorCommand that wraps the
 * step from CreateStep. The ResponseCollection made by CreateStep is kept so that
 * ExecuteForResultWithRetry, GetOutputsOrEmpty and Finish can drain it. Before ExecuteWithRetry
 * has made one, they return an empty list or do nothing.
 */
namespace QueryRewriting
{
	internal class SyncOperation : SyncOperationBase
	{
		private ResponseCollection responses;
		public SyncOperation(QueryFactory host, IFileSystemView target, object source, ColumnEncodings options) : base(host, target, source, options)
		{
		}
		protected internal virtual IOperationHandler CreateStep()
		{
			this.responses = new ResponseCollection();
			IOperationHandler result = this.responses;
			return result;
		}
		public override void ExecuteWithRetry()
		{
			ConfigEntry entry = null;
			if (this.Source is string)
			{
				entry = this.Host.E((string)this.Source);
			}
			// A string that Host.E does not resolve, or any other kind of source, attaches nothing
			// and runs nothing.
			if (entry != null || this.Source is IPathProvider)
			{
				((IQueryCommand)this.Target).N().rW(new ChangeCollectorCommand(this.CreateStep()));
			}
			// An IPathProvider source is tested first, so it goes to Host.db; entry stays null for
			// it.
			if (this.Source is IPathProvider)
			{
				this.Host.db(this.Target, (IPathProvider)this.Source, this.Options);
			}
			else if (entry != null)
			{
				this.Host.dI(this.Target, entry, this.Options);
			}
		}
		public override ValueList<IStringList> ExecuteForResultWithRetry()
		{
			ValueList<IStringList> items = null;
			ValueList<IStringList> result;
			if (this.responses != null)
			{
				items = this.responses.DrainItems();
			}
			// A null result from DrainItems is replaced by an empty list here.
			if (items == null)
			{
				result = new ValueList<IStringList>();
			}
			else
			{
				result = items;
			}
			return result;
		}
		public ValueList<IStringList> GetOutputsOrEmpty()
		{
			ValueList<IStringList> result;
			if (this.responses == null)
			{
				result = new ValueList<IStringList>();
			}
			else
			{
				result = this.responses.DrainItems();
			}
			return result;
		}
		public override void Finish()
		{
			if (this.responses != null)
			{
				// Drains and discards any collected items.
				this.responses.DrainItems();
			}
		}
	}
}

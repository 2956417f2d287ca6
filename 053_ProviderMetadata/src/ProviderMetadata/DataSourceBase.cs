/*
 * Runs one operation for a table-like source with Path "/" and HttpMethod "get". Initialize6
 * applies InitializeSettings and then ExecuteRequest, where the subclass's PrepareRequest can
 * adjust the request before Settings are filled and ApplyOperation runs. ProcessRow runs a fixed
 * sequence of hooks for each row passed to it.
 */
namespace ProviderMetadata {
	internal abstract class DataSourceBase : CoreCommand, IRecordOperation, IMetadataSource, IOperationSink {
		protected internal string nextRowsKey;
		protected internal DataProvider pageProvider;

		public abstract void PrepareRequest();

		public virtual void Initialize6(ExecutionContext connProps) {
			InitializeSettings(connProps);
			ExecuteRequest();
		}

		public virtual void InitializeSettings(ExecutionContext connProps) {
			Initialize(connProps);
			this.Path = "/";
			this.HttpMethod = "get";
			nextRowsKey = Properties.ar("rows@next");
			pageProvider = (DataProvider) Request.aT("PageProvider");
		}

		public virtual void ExecuteRequest() {
			PrepareRequest();
			this.Settings.BX(base.ObjectId);
			this.Settings.h(this.Path);
			this.Settings.C(this.HttpMethod);
			ApplyOperation(Registry, Properties, this, this.Settings);
		}

		public string GetDefaultValue() {
			string currentTableName = null;
			return currentTableName;
		}

		/// <summary>
		/// Counts the row in requestCount, then calls OnBeforeRow, OnRowLoaded and CompleteRows in
		/// that order. The first two are empty here, and an override of CompleteRows that skips the
		/// base call also skips Request.Jo().
		/// </summary>
		public virtual void ProcessRow(OperationContext doc) {
			this.requestCount++;
			OnBeforeRow(doc);
			OnRowLoaded(doc);

			CompleteRows(doc);
		}

		public virtual void OnRowLoaded(OperationContext doc) {
		}

		public virtual void OnBeforeRow(OperationContext doc) {
		}

		public virtual void CompleteRows(OperationContext doc) {
			Request.Jo();
		}

		protected internal int requestCount = 0;
	}
}

/*
 * Runs a patch update. Initialize sets verb "patch" and path "/", then ApplyUpdate takes one of
 * two flows. When the parsed statement targets a ParentResource, the current record is fetched
 * through client and handed to ProcessUpdate; otherwise PrepareUpdate runs. Whether client was set
 * decides how ReadRow handles rows and how the final results are written. ProcessUpdate and
 * ProcessRow throw unless overridden.
 */
using System;

namespace NetSuiteConnector
{
	internal abstract class UpdateOperationBase : ConnectorCommand, IRecordHandler, IResultSink, IUpdatable
	{
		protected internal ItemList2<SearchRow> pendingRows = new ItemList2<SearchRow>();
		protected internal ParameterGroups client;
		protected internal ColumnDefinition2[] updateColumns = null;
		protected internal bool isBatch = false;
		protected internal string resourceId;

		protected UpdateOperationBase()
		{
		}

		public abstract void PrepareUpdate();

		public virtual void Execute(ConfigSource config)
		{
			this.Initialize(config);
			this.ApplyUpdate();
		}

		public virtual void Initialize(ConfigSource config)
		{
			this.PF(config);

			this.v = "patch";
			a = "/";
		}

		public virtual void ApplyUpdate()
		{
			StatementMetadata parent = this.GetCurrentValue(this.L);

			if (parent != null) {
				this.resourceId = ((StatementMetadata)this.L.KK().p()).C();

				this.client = I.DU();

				UpdateResult current;

				try {
					// No fetch is made when resourceId fails the Ot check, so ProcessUpdate
					// receives null; a fetch error is rethrown as ConnectorException.
					current = StringUtil.Ot(this.resourceId) ? null : this.client.f(ColumnDescriptor.G(this.resourceId).O());
				} catch (Exception e) {
					throw new ConnectorException(StringUtil.kl(e));
				}

				this.ProcessUpdate(current);
			} else {
				this.PrepareUpdate();
			}

			// Returns before any request or result output when i fails the Ot check.
			if (StringUtil.Ot(i)) {
				return;
			}

			if (f != null) {
				this.Y.mF(i);
				this.Y.O(a);
				this.Y.M(v);

				p(f, dnc, this, this.Y);
			}

			// On the client flow, TypeMapper.T receives updateColumns and pendingRows. Otherwise
			// PagingHelper.b gets dnf.cc(), or 1 for a batch with no dnf entries.
			if (this.client != null) {
				TypeMapper.T(this.updateColumns, this.client, this.pendingRows);
			} else if (dnf.cc() > 0) {
				PagingHelper.b(C, dnf.cc());
				PagingHelper.O(C, dnf);
			} else if (isBatch) {
				PagingHelper.b(C, 1);
			}
		}

		public virtual StatementMetadata GetCurrentValue(SqlParser parser)
		{
			StatementMetadata target = parser.K();

			StatementMetadata result;

			if (target is ParentResource) {
				result = parser.KK().p();
			} else {
				result = null;
			}

			return result;
		}

		public virtual void ProcessUpdate(UpdateResult current)
		{
			throw new ConnectorException2("Generic Update", "You must override this method.");
		}

		public virtual void ProcessRow(SearchRow row)
		{
			throw new ConnectorException2("Generic Update", "You must override this method.");
		}

		/// <summary>
		/// Rows reach ProcessRow only on the parent-resource flow, where client was set; otherwise
		/// WriteRow just calls C.Pc().
		/// </summary>
		public virtual void ReadRow(SearchRow row)
		{
			if (client != null) {
				ProcessRow(row);
			} else {
				this.WriteRow(row);
			}
		}

		public virtual void WriteRow(SearchRow row)
		{
			C.Pc();
		}

		public string GetSchemaName()
		{
			string schemaName = null;
			return schemaName;
		}
	}
}

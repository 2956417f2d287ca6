/*
 * Builds a record cursor for a plain find query. It creates a filtered find request and a
 * connection descriptor for the query's namespace, then copies the limit and skip onto the
 * descriptor unless they are -1. It builds the result shape from the query's column map. It
 * returns a ColumnReader that pairs translator-supplied column metadata with a paged reader.
 */
using System.Security.Permissions;
using System.Windows.Forms;

namespace DataProvider
{
	internal sealed class SimpleQueryPlanner : PlanBuilderBase
	{
		protected internal SimpleQueryPlanner(IDataSource dataSource, MongoConnection2 connection, CacheScope scope, QueryParameters parameters) : base(dataSource, connection, scope, parameters)
		{
		}

		protected internal override IRecordCursor BuildPlan()
		{
			SourceNode2 sourceNode = (SourceNode2)this.Query;
			CollectionInfo collectionInfo = CollectionInfo.Create(this.Namespace);
			this.Builder = new FilteredFindRequest(this.Config, this.Settings, collectionInfo);
			this.Translator = new IndexedRecordLoader(this.Context, this.Config.GetDataSourceName());
			this.Descriptor = new ConnectionInfo(this.TargetName, collectionInfo.Name, this.Settings.Database);
			// A limit of 10 sets receivedCount to 10, while -1 leaves it unset; skip is handled
			// the same way with sentCount.
			bool flag = sourceNode.GetLimit() != -1;
			if (flag)
			{
				this.Descriptor.receivedCount = sourceNode.GetLimit();
			}
			flag = (sourceNode.GetSkip() != -1);
			if (flag)
			{
				this.Descriptor.sentCount = sourceNode.GetSkip();
			}
			ColumnMap2 columnMap = ColumnMap2.Build(this.Query);
			this.ResultShape = new MultiPathBuilder(this.Settings, collectionInfo.Table, columnMap.DataColumns, columnMap.IdColumns);
			// The builder is initialized from the query before its opening and closing bytes are
			// copied onto the descriptor.
			this.Builder.Initialize(this.Query);
			this.Descriptor.pendingBytes = this.Builder.GetOpeningBytes();
			this.Descriptor.bufferedBytes = this.Builder.GetClosingBytes();
			ColumnInfo[] array = this.Translator.ReadRowsWithFilter(this.TargetName, this.Query);
			return new ColumnReader(array, new PagedResultReader(this.Context, this.Descriptor, this.ResultShape), this.Config);
		}
	}
}

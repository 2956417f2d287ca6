/*
 * Plans a DELETE on top of UpdateCommand2, choosing between direct execution and batch handling
 * based on the source item reached through CurrentQuery.dY().v() and on connection flags.
 * IsBatchManaged and GetBatchTable test for that source item. ResolveBatchMode and
 * ResolveBatchStrategy combine it with ConnectionFlag settings to pick a mode or throw.
 * ResolveKeyPlan turns a one-column subquery into a SELECT over Target filtered with IN, expanding
 * temp-table subqueries into literal lists first. BuildInsertSelect and BuildKeyFilter render SQL
 * text through CodeContext, and key columns are loaded once and kept in keyColumns.
 */
using System.Data;
using cdo19x;
using us.sk;
using cdo32k;
using cdo32k.arc;
using cdo94k;
using cdo108k;
using cdo130k;
using ckr;

namespace QueryRewriting
{    
	internal class DeleteStatement : UpdateCommand2
	{
		/// <summary>
		/// Filled on the first GetKeyColumns call and reused afterwards; null means it has not been
		/// loaded yet.
		/// </summary>
		private ColumnCollection<NamedReference> keyColumns;

		public DeleteStatement():base()
		{
			batchSetting = ConnectionFlag.DeleteBatchSetting;
		}
		public override void CheckCapabilities()
		{
			base.CheckCapabilities();
			// The read-only check runs only when passthrough is on and the query has a dY() part.
			if(PassthroughEnabled && CurrentQuery.dY() != null)
			{
				CheckReadOnlyRestriction(TraceOptions.MaskByIgnoreFlag, "DELETE");
			}
		}

		protected internal override int ResolveBatchMode() 
		{
			int batchMode; 

			// The base choice is used when there is no source item, when BatchSubqueryDeletes is
			// off (it defaults to false), or when the source selects a key column. Otherwise the
			// result is 1 if UsesBulkInsert holds and 2 if not. Example: a subquery that selects a
			// non-key column under General bulk mode gives 1.
			if (!IsBatchManaged() || !(ActiveConnection.dy(ConnectionFlag.BatchSubqueryDeletes, false)) || SelectsKeyColumn())
				return base.ResolveBatchMode();
			else if (UsesBulkInsert())
				batchMode = 1;
			else
				batchMode = 2;
			return batchMode;
		}

		protected internal override int ResolveBatchStrategy(QueryContext context, DbObject target)
		{
			// A DELETE whose j() has no relation returns strategy 0 only when
			// UnfilteredDeleteDirect is set, and that flag defaults to false.
			if (CurrentQuery.j().GetRelation() == null && ActiveConnection.dy(ConnectionFlag.UnfilteredDeleteDirect, false))
				return 0;
			// Otherwise, unless it has a subquery source, it fails with error 405.
			if (CurrentQuery.j().GetRelation() == null && !IsBatchManaged())
				throw BH.i(405);
			return base.ResolveBatchStrategy(context, target);
		}

		protected internal override bool IsBatchManaged()
		{
			// Each link is null-checked, so a missing CurrentQuery, dY() or source gives false
			// instead of an exception.
			return CurrentQuery != null && CurrentQuery.dY() != null && CurrentQuery.dY().v() != null;
		}

		protected internal override MappingSpec GetBatchTable()
		{
			// Repeats the IsBatchManaged test inline and returns the source's identifier, or null
			// when there is no source item.
			if (CurrentQuery != null && CurrentQuery.dY() != null && CurrentQuery.dY().v() != null)
			{
				SourceItem source = CurrentQuery.dY().v();
				return source.GetIdentifier();
			}
			return null;
		}

		protected internal override UpdateCommand2.CommandPlan ResolveKeyPlan(ColumnCollection<NamedReference> columns)
		{
			SourceItem source = CurrentQuery.dY().v();
			// Without a source item, the key plan comes from the base class.
			if (source == null)
				return base.ResolveKeyPlan(columns);

			SourceItem subquery = (SourceItem)source.Clone();
			ColumnCollection<NamedReference> subqueryColumns = subquery.GetDefinitionColumns();
			// Exactly one select column is required because its name becomes the Target column on
			// the left of the IN filter. Zero columns, several columns or a null list raise a
			// General error.
			if (subqueryColumns == null || subqueryColumns.j() != 1)
				throw CacheErrorFactory.W(ErrorCode.General, "Delete statement with subquery must have exactly one column in the select statement.");
		
			NamedReference column = subqueryColumns.N(0);
			// Delimited columns use their alias and others their plain name; SelectsKeyColumn
			// follows the same rule.
			string text = column.IsDelimited() ? column.GetAlias() : column.GetName();
			SchemaNode condition = new ColumnReference(subquery);
			CommandParameters parameters = Parameters;
			MappingSpec table = subquery.GetIdentifier();
			// For a temp table, the subquery rows are read now and turned into literals, so the
			// filter holds an inline list instead of the subquery. Parameters are then replaced by
			// an empty set.
			if (SqlHelpers.IsTempTable(table.M()))
			{
				ColumnCollection<SchemaNode> values = new ColumnCollection<SchemaNode>();
				RecordReaderBase reader = ActiveConnection.UZ().F(subquery);
				try
				{
					int ordinal = reader.GetOrdinal(column);
					while (reader.MoveNext())
						values.Add(new RowMatch(new LiteralValue(16, reader.GetString(ordinal), null)));
				}
				finally
				{
					// The clear is in finally, so it runs even when GetOrdinal or reading throws.
					reader.ClearRecords();
				}
				// When values.G() holds, the condition becomes 1 = 0, which matches no rows;
				// otherwise the collected literals form an array expression.
				if (values.G())
					condition = new ComparisonExpression(new RowMatch(LiteralKind.Number, "1"), ComparisonOp.Equal, new RowMatch(LiteralKind.Number, "0"));
				else
					condition = new ArrayExpression(values.t(typeof(SchemaNode)));
				parameters = new CommandParameters();
			}
			// Only the 1 = 0 case is already a ComparisonExpression and is used as is. Any other
			// condition is wrapped as "text IN condition" on Target. Example: column id with rows
			// '3' and '7' gives id IN ('3', '7').
			ComparisonExpression filter = condition is ComparisonExpression ? 
				(ComparisonExpression)condition : 
				new  ComparisonExpression(new NamedExpression(Target, text), ComparisonOp.In, condition);
			
			SelectStatement2 select = new  SelectStatement2(null);
			select.ApplyColumns(columns);
			select.SetIdentifier(Target);
			select.AddRelation(filter);

			// The SELECT of the given columns from Target under the filter is rendered by
			// CodeContext, passed to QueryDefinition.i and paired with the parameters chosen
			// above.
			return new UpdateCommand2.CommandPlan(QueryDefinition.i(CodeContext.N().bH(select)), parameters);
		}

		protected internal override string BuildInsertSelect(ColumnCollection<NamedReference> columns, ColumnDescriptor[] descriptors, MappingSpec sourceTable)
		{
			ColumnCollection<NamedReference> selectColumns = new  ColumnCollection<NamedReference>();
			foreach(ColumnDescriptor descriptor in descriptors)
				selectColumns.Add(new NamedExpression(StringUtil.uu(descriptor.GetBaseColumnName()) ?  descriptor.GetNativeTypeName() : descriptor.GetBaseColumnName()));
			SelectStatement2 select = new SelectStatement2(null);
			select.SetIdentifier(sourceTable);
			select.ApplyColumns(selectColumns);
			// The text is a DeleteStatement3 on Target whose source is a SELECT of those columns
			// from sourceTable.
			DeleteStatement3 delete = new  DeleteStatement3(null);
			delete.SetIdentifier(Target);
			delete.SetSource(select);
			CodeContext formatter = CodeContext.N();
			formatter.bU(delete);
			string v = formatter.v();
			return v;
		}

		protected internal override string BuildKeyFilter(ColumnCollection<NamedReference> columns)
		{
			TextBuilder builder = 
				new  TextBuilder().ZT("DELETE FROM ").ZT(CodeContext.N().bf(Target));
			return builder.ToString();
		}

		protected internal override bool UsesBulkInsert()
		{
			// True when the BulkOperationMode setting matches "General" through nk, or when XB for
			// the j() target matches "BULK_DELETE" through nU.
			return StringUtil.nk("General", ActiveConnection.XY(ConnectionFlag.BulkOperationMode)) || StringUtil.nU(ActiveConnection.XB(CurrentQuery.j()), "BULK_DELETE");
		}
		
		protected internal override int GetCachedBatchMode()
		{
			int batchMode = cachedBatchMode;
			return batchMode;
		}

		protected internal override ColumnCollection<NamedReference> GetKeyColumns()
		{
			ColumnReaderBase reader;
			if (keyColumns == null)
			{
				// The reader is fetched from Context by type. A null result is not cached, so it
				// would be fetched again on the next call.
				reader = (ColumnReaderBase)Context.lK(typeof(ColumnReaderBase));
				keyColumns = reader.Km(Context, GetStatementBuilder(), GetQuery().j());
			}
			return keyColumns;
		}

		private bool SelectsKeyColumn()
		{
			SourceItem source = CurrentQuery.dY().v();
			// Returns false when there is no source item, when it has no definition columns, or
			// when there are no key columns.
			if (source == null || source.GetDefinitionColumns() == null || source.GetDefinitionColumns().j() == 0)
				return false;
			ColumnCollection<NamedReference> keys = GetKeyColumns();
			if (keys == null || keys.j() == 0)
				return false;
			
			for (int index = 0; index < source.GetDefinitionColumns().j(); index++)
			{
				NamedReference column = source.GetDefinitionColumns().N(index); 
				string columnName = column.IsDelimited() ? column.GetAlias() : column.GetName();
				// Columns for which uu holds on the name are skipped and never compared.
				if (StringUtil.uu(columnName))
					continue;
				for (int keyIndex = 0; keyIndex < keys.j(); keyIndex++)
				{
					NamedReference key = keys.N(keyIndex);
					string text = key.IsDelimited() ? key.GetAlias() : key.GetName();
					// The first name match between any select column and any key column returns
					// true.
					if (StringUtil.nk(columnName, text))
						return true;
				}
			}
			return false;
		}
	}
}

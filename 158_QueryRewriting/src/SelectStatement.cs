/*
 * Runs a plain SELECT. PrepareForExecution only binds parameters and applies the query filter,
 * without calling the base preparation. When FlagTests.HasFlagTwo(RowLimit) holds and passthrough
 * is off, CreateStatement returns an in-memory cursor with no rows. Otherwise CreatePlan prepares
 * the query on the statement factory, stores the statement in CurrentStatement and executes it.
 */
using System;
using cdo19x;
using cdo94k;
using cdo108k;
using cdo130k;
using us.sk;
using cdo32k;
using cdo32k.arc;
using cdo95k;

namespace QueryRewriting
{    
    internal class SelectStatement : SelectStatementBase
    {
		public override void PrepareForExecution()
		{
			BindParameters();
			ApplyQueryFilter();
		}
		public override DataReaderWrapper CreateStatement()
		{
			QueryDefinition query = CurrentQuery;
			// QueryPassthrough defaults to false, so this branch is taken unless passthrough is
			// set.
			if (FlagTests.HasFlagTwo(RowLimit) && !ActiveConnection.dy(ConnectionFlag.QueryPassthrough, false))
			{
				MappingSpec table = GetObjectName();
				LookupTable<string, ColumnMapping> tableColumns = new LookupTable<string, ColumnMapping>();
				if (table != null && table.M() != null)
				{
                    FeatureFlags features = new FeatureFlags();
                    features.UseIndex = false;
                    features.UseCache = false;
                    features.UseJoin = false;
                    features.UseSafe = false;
                    // The table's columns are read with all four FeatureFlags turned off.
                    ColumnDescriptor[] columns = ActiveConnection.A(table.j(), table.L(), table.M(), features);
					ColumnCollection<NamedReference> selectColumns = new ColumnCollection<NamedReference>();
					for(int index = 0; index < columns.Length; index++)
					{
						// Only columns for which IsSigned() holds go into the rewritten select. If
						// none do, the original query is kept and the column map stays empty.
						if(columns[index].IsSigned())
							selectColumns.Add(new NamedExpression(columns[index].GetNativeTypeName()));
					}
					if(selectColumns.j() > 0)
					{
						SelectStatement2 select = new SelectStatement2(null);
						select.ApplyColumns(selectColumns);
						select.SetIdentifier(Target);
						query = new QueryDefinition(select);
						// The map is keyed by the lower-cased table name.
						tableColumns.j(table.M().ToLower(), new ColumnMapping(columns));
					}
				}
				// The cursor gets a new, empty row list, so it carries columns but no rows.
				InMemoryCursor cursor = new  InMemoryCursor(ActiveConnection, query.j(), new ValueList<IStringList>());
				cursor.Prepare(tableColumns);
				return cursor;
			}
			return CreatePlan();
		}

        /// <summary>
        /// Empty override: unlike SelectStatementBase, no column selection is applied here.
        /// </summary>
        public override void ApplyColumnSelection(QueryDefinition query)
        {
        }

		protected internal override DataReaderWrapper CreatePlan()
        {
            IDataSource source = GetStatementFactory();
            IOptions options = new IOptions(CurrentQuery, GetTimeout(), null, null);
            int rowLimit = GetRowLimit();
            CurrentStatement = source.nZ(options);
            DataReaderWrapper result = source.VQ(CurrentStatement, Parameters, rowLimit);
            return result;
        }
    }
}

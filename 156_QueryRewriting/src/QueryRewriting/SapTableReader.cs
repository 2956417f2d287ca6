/*
 * Decides which parts of a select query can be handed to SAP, using a QueryBuilder that is filled
 * during ValidateSelect. ValidateSelect reads the table's type and class, and on first use creates
 * the builder and configures it from connection settings. It then builds the full read request for
 * SAPTable tables or only filter ranges for SAPQuery tables; any exception raised there is
 * swallowed. The other overrides consult that builder and the cached TableSettings, and fall back
 * to the base rules until a builder exists.
 */
using System;

namespace QueryRewriting{
	internal class SapTableReader : SqlQueryValidator {

		private QueryBuilder queryBuilder;
		private TableSettings tableSettings;

		private void LoadTableType(SelectQuery table) {
			// tableName is set before the metadata lookup, so it keeps its new value when the
			// lookup fails, while tableType and tableClass keep their earlier values.
			bool allowed = base.IsColumnAllowed(table);
			if (allowed) {
				tableName = table.GetName();
				try {
					TableInfo info = ColumnMapRewriter.X((Connection)SchemaContext, table.GetCatalog(), table.GetSchema(), tableName);
					tableType = StringUtil2.uX(info.vs("other:saptabletype"), "SAPQuery");
					tableClass = info.vs("other:tableClass");
				}
				catch (Exception) {
				}
			}
		}
		
		protected internal override bool IsFunctionAllowed(Expression2 e , IQueryBuilder s) {
			if (queryBuilder != null && e is AliasedColumn && StringUtil2.uQ(e.F(), "count")) {
				// The count function is pushed only in CountOnly mode.
				return StringUtil2.uQ(queryBuilder.GetCountMode(), "CountOnly");
			}
			else {
				return base.IsFunctionAllowed(e, s);
			}
		}

		protected internal override bool IsExpressionAllowed(Expression trm, IQueryBuilder sts) {
			if (queryBuilder != null) {
				var uncondTerms = queryBuilder.GetDeferredNodes();
				// Any deferred node rejects the expression, and each deferred node is first passed
				// to TrackUnsupported. When there are none, the expression is accepted without
				// asking the base.
				if (uncondTerms.ra() > 0) {
					var terms = uncondTerms.c();
					try {
						while (terms.MoveNext()) {
							Expression term = terms.Current;
							TrackUnsupported(term);
						}
					}
					finally {
						if (terms != null) {
							terms.Dispose();
						}
					}
					return false;
				}

				return true;
			}

			return base.IsExpressionAllowed(trm, sts);
		}

		protected internal override bool IsOrderByAllowed(OrderItem cia, IQueryBuilder scmd) {
			var e = GetTableSettings();

			if (e != null) {
				// Ordering is allowed only for transparent tables whose class is TRANSP or
				// CLUSTER.
				return e.IsTransparentTable && (StringUtil2.uQ("TRANSP", tableClass) || StringUtil2.uQ("CLUSTER", tableClass));
			}
			
			return base.IsOrderByAllowed(cia, scmd);
		}

		protected internal override IKeyStoreSource ValidateSelect(ColumnSetNode iTableMetaData) {

			this.LoadTableType(iTableMetaData.Tv());

			var srSfc = StringUtil2.uN(SchemaContext.GetSettingString("SupportServerSideCount"), false);
			try {
				// The builder is created once per reader, so later calls reuse its settings and
				// its accumulated lists.
				if (queryBuilder == null) {
					queryBuilder = new QueryBuilder();
					queryBuilder.SetFields(ColumnMapRewriter.N(SchemaContext, tableName));
					queryBuilder.SetNullInitialValues(StringUtil2.uQ(SchemaContext.GetSettingString("InitialValueMode"), "Null"));
					queryBuilder.SetReadTableFunction(SchemaContext.GetSettingString("ReadTableFunction"));
					var e = GetTableSettings();

					if (e != null) {
						// Without settings, the builder keeps its default and allows nested
						// functions.
						var nestedFunctionsAllowed = e.IsTransparentTable || e.IsServerSideCounted;
						queryBuilder.SetNestedFunctionsAllowed(nestedFunctionsAllowed);
					}
				}

				if (StringUtil2.uQ(tableType, "SAPTable")) {
					// checkCountError is false here, so the 512-byte width check never throws on
					// this path.
					queryBuilder.Initialize(iTableMetaData, false, srSfc);
				} else if (StringUtil2.uQ(tableType, "SAPQuery")) {
					// SAPQuery passes true rather than srSfc, so ranges under an OR are kept as
					// well.
					queryBuilder.BuildFilters(iTableMetaData, true);
				}
			}
			catch (Exception) {
		        // ignored
			}

			return base.ValidateSelect(iTableMetaData);
		}

		private TableSettings GetTableSettings() {
			// The settings are looked up by CacheKeyPrefix and the profile name and kept once
			// found; a null lookup is tried again on the next call.
			if (tableSettings == null) {
				var e = (Connection) SchemaContext;
				var offset = SapMetadataBase.CacheKeyPrefix + "_" + e.GetProfileName();
				tableSettings = (TableSettings) e.GetNotifier().LC(offset);
			}

			return tableSettings;
		}

		private string tableName = "";
		private string tableType = "";
		private string tableClass = "";
	}
}

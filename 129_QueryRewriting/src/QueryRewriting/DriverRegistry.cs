/*
 * Holds the driver's static configuration and builds its chain of metadata providers. The static
 * constructor passes each ColumnFlag setting (date formats, rewrite flags, aggregate names, paging
 * and a ReadJobResultsGuard) to DriverOptions.d, and passes each upper-case operation name with a
 * handler type to OperationTypes.c. CreatePipeline builds providers that each wrap the one before
 * it and returns the outermost DDB.
 */
using System;

namespace QueryRewriting {

	internal class DriverRegistry {
		public static KeyedMap<string, Type> OperationTypes;
		public static KeyedMap<string, Type> FallbackType;
		public static kkY DriverOptions;
		public static string[] AggregateFunctions;

		/// <summary>
		/// With kkk.S a TraceFactory sits between the Dxx and DDB layers; in any other mode DDB
		/// wraps Dxx directly. In both modes the chain starts at a Dxc with a null inner provider.
		/// </summary>
		public static MetadataProvider CreatePipeline(ConnectionParams connection, kkk mode) {
			MetadataProvider source, schema, trace, provider;
			if (mode == kkk.S) {
				source = new Dxc(connection, null);
				schema = new Dxx(connection, source);
				trace = new TraceFactory(connection, schema);
				provider = new DDB(connection, trace);
			} else {
				source = new Dxc(connection, null);
				schema = new Dxx(connection, source);
				provider = new DDB(connection, schema);
			}
			return provider;
		}

		static DriverRegistry() {
			OperationTypes = new KeyedMap<string, Type>();
			FallbackType = null;
			DriverOptions = new kkY();
			// This array is also passed to DriverOptions under ColumnFlag.AggregateFunctions, so a
			// change here changes both places.
			AggregateFunctions = new string[] {"AVG", "SUM", "MIN", "MAX", "COUNT", "MEDIAN", "MODE", "SUMSQ", "RANGE", "EARLIEST", "LATEST", "STDEV", "STDEVP", "VAR", "VARP", "EXPR"};

			DriverOptions.d(ColumnFlag.DateTimeFormats, new string[] {"MM/dd/yyyy HH:mm:ss.fff a", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "UNIX"});
			DriverOptions.d(ColumnFlag.RewriteFlags, QueryContext.c("-Distinct,-Having,-ReplaceAliasInGroupBy,-ReplaceAliasInOrderBy,ReplaceOrLogicalOperatorWithInClause"));
			DriverOptions.d(ColumnFlag.AggregateFunctions, AggregateFunctions);
			DriverOptions.d(ColumnFlag.OperatorPrecedence, "WithPrecedence");
			DriverOptions.d(ColumnFlag.CaseSensitive, false);
			DriverOptions.d(ColumnFlag.PushDownFilters, true);
			DriverOptions.d(ColumnFlag.SupportsPaging, true);
			DriverOptions.d(ColumnFlag.ClauseMarker, ClauseMarkers.P);
			DriverOptions.d(ColumnFlag.VisitorType, typeof(QueryTreeVisitor));
			DriverOptions.d(ColumnFlag.RequiredProperties, new string[] {"URL"});
			DriverOptions.d(ColumnFlag.DynamicSchema, true);
			DriverOptions.d(ColumnFlag.SchemaScripts, new string[] {"CreateSchema.RSB"});
			DriverOptions.d(ColumnFlag.ExecutionModeResolver, new ReadJobResultsGuard());

			OperationTypes.c("MELMETRO.SPLUNKADOOPS.SELECT", typeof(ResultStreamer));
			// INSERT, UPDATE and DELETE all use SavedObjectRequest, so one handler type serves all
			// three write operations.
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.INSERT", typeof(SavedObjectRequest));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.UPDATE", typeof(SavedObjectRequest));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.DELETE", typeof(SavedObjectRequest));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.TESTCONNECTION", typeof(EventCollectorConnection));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.CREATESCHEMAOP", typeof(SearchResultDecorator));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.SYSTABLECOLUMNS", typeof(CsvExportCommand));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.SYSVIEWS", typeof(SchemaDiscovery));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.EXECUTESTOREDPROCEDURE", typeof(ManagementOperation));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.SAVEDSEARCH", typeof(SavedSearchHandler));
			OperationTypes.c("MELMETRO.SPLUNKADOOPS.READJOBRESULTS", typeof(JobResultsHandler));
		}

		/// <summary>
		/// Chooses an execution mode per query: when the scope's table name, read through V(),
		/// passes Compare.sm against "ReadJobResults", it returns Dqj.d combined with Dqj.Q. Any
		/// exception raised while reading the table is swallowed, and that case, like a null scope
		/// result or any other table, falls through to Dqj.B.SZ.
		/// </summary>
		private sealed class ReadJobResultsGuard : Dqj {
			public override int SZ(ConnectionParams connection, ContextHost host) {
				ExecutionScope scope = host.qq();
				if (scope.m() != null) {
					try {
						SqlTable table = scope.m().n();
						if (table != null && Compare.sm(table.V(), "ReadJobResults"))
							return Dqj.d | Dqj.Q;
					} catch (Exception) { }
				}
				return Dqj.B.SZ(connection, host);
			}
		}
	}
}

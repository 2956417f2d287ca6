/*
 * Runs a user query or data-modification statement against Couchbase. Ep fills an action factory
 * from the command and the connection settings, then does one of three things: it returns early
 * for a read that already has results, passes a raw statement through unchanged, or resolves table
 * schemas and translates the query. ResolveSchemas collects schemas and, for an insert from or a
 * delete by a subquery, the target table metadata. It then hands off to PrepareAnalyticsQuery or
 * PrepareQuery, and both route through PrepareStatement, which stores the translated query that
 * r() returns. For data modifications, PrepareQuery keeps document keys and a row count, which
 * AddResultRows compares with the keys the service reports as processed to build one status row
 * per document.
 */
namespace sybeLio
{
	using Inserts = sWP;
	using InternalUtils = YK;
	using Join = hKK;
	using JoinNodePair = bl;
	using ModelActionFactory = sGb;
	using ModelColumnList = sGq;
	using ModelNormalizer = sGh;
	using ModelRelations = sGl;
	using NormalizerQuery = sGT;
	using NormalizerRetrieval = sqY;
	using NormalizerSchemaOnly = sqG;
	using ODBCException = Na;
	using Query = hUU;
	using QueryClause = hKr;
	using QueryCommandFactory = JK;
	using QueryInspection = hUO;
	using QueryScopeStack = sWC;
	using Results = lXq;
	using RuleCollection = lqD<string, Xs>;
	using SqlDiscoveryRetrieval = sqV;
	using StringDictionary = lqD<string, string>;
	using InputQuery = hal;
	using InputQueryBuilder = haN;
	using System;

	/// <summary>
	/// Logic for handling queries and Data Manipulation Language (DML) operations for the ODBC Driver for Couchbase.
	/// </summary>
	internal class sGr : sGF, QueryCommandFactory
	{
		/// <summary>
		/// The user's query.
		/// </summary>
		private Query userQuery;

		/// <summary>
		/// Keys of the documents affected by the statement.
		/// </summary>
		private hWa<string> documentKeys;

		/// <summary>
		/// Number of rows affected by the statement.
		/// </summary>
		private int affectedRows;

		/// <summary>
		/// The query produced while translating the input query.
		/// </summary>
		private hWa<object> inExecutionQuery;

		/// <summary>
		/// Taken from the connection in Ep before any preparation runs. PrepareStatement logs only
		/// when it is non-null, and ResolveSchemas hands it to the column list.
		/// </summary>
		private PT tracer;

		/// <summary>
		/// Gets the translated query.
		/// </summary>
		/// <returns>The translated query.</returns>
		public hWa<object> r()
		{
			// Stays null until the finally block in PrepareStatement has run, since only that
			// block assigns the field.
			hWa<object> customQuery = inExecutionQuery;
			return customQuery;
		}

		/// <summary>
		/// The command name.
		/// </summary>
		/// <returns>The command name.</returns>
		public string jk()
		{
			string commandName = "";

			return commandName;
		}

		/// <summary>
		/// Populates the Sdk parameters to run the user's statement as written.
		/// </summary>
		/// <param name="isTypeDetectionEnabled">Whether type detection is enabled.</param>
		private void PopulateStatementParameters(bool isTypeDetectionEnabled)
		{
			// On this path the statement goes out without translation, so none of the tableorder,
			// columnorder, typeoverride or schemaonly entries that PrepareStatement writes are
			// added.
			o.Dl("query", userQuery.Rg());
			o.Dl("mode", "data,schema");
			// Ep passes false only when the TypeDetectionScheme setting equals "none".
			o.Dl("typedetection", isTypeDetectionEnabled ? "true" : "false");

			sqU.B(o);
		}

		/// <summary>
		/// Translates the input query and populates the Sdk parameters with the output query.
		/// </summary>
		/// <param name="factory">The action factory containing required information about the action.</param>
		/// <param name="queryBuilder">The builder that translates the input query.</param>
		/// <param name="normalizer">The normalizer.</param>
		private void PrepareStatement(ModelActionFactory factory, InputQueryBuilder queryBuilder, ModelNormalizer normalizer)
		{
			// When the tree is an hUJ and factory.J is set, the tree returned by sGV.J replaces
			// it, and only the replacement is translated and logged.
			InputQuery queryTree = factory.Y;

			if (queryTree is hUJ && factory.J)
			{
				queryTree = sGV.J((hUJ)queryTree);
			}

			normalizer.i(factory.o);
			normalizer.U(!factory.J);
			normalizer.tt(factory.cuc);

			// Stays null when translation throws while factory.J is false. Both catch blocks then
			// swallow the error, and nothing is written below because that block also needs
			// factory.J.
			string output = null;

			try
			{
				queryBuilder.Y(queryTree);
				output = queryBuilder.K();
			}
			catch (ODBCException)
			{
				// Exceptions of type ODBCException are rethrown unchanged so their message is
				// kept. Any other exception is wrapped with the "Could not build input query"
				// prefix.
				if (factory.J)
				{
					throw;
				}
			}
			catch (Exception ex)
			{
				if (factory.J)
				{
					throw new ODBCException("Couchbase", "Could not build input query: " + InternalUtils.vB(ex), ex);
				}
			}
			finally
			{
				// The finally block runs on success and on every exception path, so r() reflects
				// whatever the normalizer produced even when translation failed.
				this.inExecutionQuery = normalizer.d();
			}

			// Ep sets factory.J to true before calling ResolveSchemas, so on that path this block
			// runs and the translated query replaces any earlier "query" entry.
			if (factory.J)
			{
				if (this.tracer != null)
				{
					this.tracer.Qu(2, "[Couchbase] ", "Finished translating input query into Couchbase syntax.");
					this.tracer.FF(2, "[Couchbase] ", "Normalized input query: [{0}].", new string[] { queryTree.ToString() });
					this.tracer.FF(2, "[Couchbase] ", "Output query: [{0}].", new string[] { output });
				}

				o.Dl("query", output);
				o.Dl("mode", "data,schema");
				o.Dl("typedetection", factory.E ? "true" : "false");
				// Carries the MaxColumnNameSize setting, with -1 when the setting does not parse,
				// as a string.
				o.Dl("truncatecolumnnames", "" + factory.u);
				o.Dl("schemaonly", factory.A ? "true" : "false");

				// When RQ is false the usejoinindexes entry is left out, not set to "false".
				if (queryTree.RQ())
				{
					o.Dl("usejoinindexes", "true");
				}

				/*
				 * Add the table order, column order and type overrides to the Sdk parameters.
				 */
				hWa<Inserts> columnOrder = normalizer.t();

				// Entry i of the normalizer's list writes indexed entries at position i.
				// tableorder is skipped when L is null, so its indexes can have gaps. For example,
				// with three entries where the second has no L, tableorder gets 0 and 2 while
				// columnorder and typeoverride get 0, 1 and 2.
				for (int i = 0; i < columnOrder.xs(); i++)
				{
					Inserts insert = columnOrder.DR(i);

					if (insert.L != null)
					{
						o.lk("tableorder", insert.L, i);
					}

					o.lk("columnorder", insert.N, i);
					o.lk("typeoverride", "" + insert.T, i);
				}

				string expressionKey = normalizer.S();

				if (!InternalUtils.ng(expressionKey))
				{
					o.Dl("documentattribute", expressionKey);
				}
			}
		}

		/// <summary>
		/// Prepares a query for the analytics service.
		/// </summary>
		/// <param name="factory">The action factory containing the required information about the action.</param>
		/// <param name="schemaCache">The rule collection that contains the cache of schemas.</param>
		/// <param name="columnList">The column list.</param>
		private void PrepareAnalyticsQuery(ModelActionFactory factory, RuleCollection schemaCache, ModelColumnList columnList)
		{
			// The analytics service uses the sGT builder with ModelRelations. The relations object
			// takes the periods, child and dataverse separators and the boolean settings from the
			// factory before translation starts.
			InputQueryBuilder queryNormalizer = new NormalizerQuery();
			ModelRelations queryNormalizerRelations = new ModelRelations(queryNormalizer, schemaCache, columnList);

			// The builder and the relations object refer to each other: relations receives the
			// builder in its constructor and the builder receives relations here. Both links must
			// exist before PrepareStatement translates.
			queryNormalizer.i(queryNormalizerRelations);
			queryNormalizerRelations.d(factory.c);
			queryNormalizerRelations.q(factory.W);
			queryNormalizerRelations.tU(factory.b);
			queryNormalizerRelations.C(factory.P);
			queryNormalizerRelations.Y(factory.m);
			queryNormalizerRelations.X(factory.Q);
			queryNormalizerRelations.J(factory.cud);

			PrepareStatement(factory, queryNormalizer, queryNormalizerRelations);

			if (factory.J)
			{
				sqU.B(o);
			}
		}

		/// <summary>
		/// Prepares a query for the query service, mapping the target table of a data modification to its schema.
		/// </summary>
		/// <param name="factory">The action factory containing the required information about the action.</param>
		/// <param name="schemaCache">The rule collection that contains the cache of schemas.</param>
		/// <param name="columnList">The column list.</param>
		/// <param name="tableMetadata">The metadata of the target table.</param>
		private void PrepareQuery(ModelActionFactory factory, RuleCollection schemaCache, ModelColumnList columnList, bs tableMetadata)
		{
			InputQueryBuilder queryNormalizer = new SqlDiscoveryRetrieval();
			bool isDataModification = false;

			if (userQuery != null)
			{
				// A statement counts as a data modification when any of the four parts is
				// non-null. Only yl, yH and yQ yield a join below, so a statement found through yE
				// alone gets no target-column mapping.
				isDataModification = userQuery.yl() != null || userQuery.yH() != null || userQuery.yE() != null || userQuery.yQ() != null;
			}

			NormalizerRetrieval retrieval = null;
			NormalizerSchemaOnly modification = null;

			// Only one of retrieval and modification is created. Every later use checks
			// isDataModification first, so it only touches the one that exists.
			if (isDataModification)
			{
				modification = new NormalizerSchemaOnly(queryNormalizer, schemaCache, columnList);
				queryNormalizer.i(modification);
			}
			else
			{
				retrieval = new NormalizerRetrieval(queryNormalizer, schemaCache, columnList);
				queryNormalizer.i(retrieval);
			}

			Join insertJoin = null;
			hKV deleteJoin = null;

			if (factory.J && isDataModification)
			{
				// yl takes precedence over yH when both are present.
				insertJoin = userQuery.yl() != null ? userQuery.yl() : userQuery.yH();
				deleteJoin = userQuery.yQ();
			}

			/*
			 * Map the columns of the target table to its schema.
			 */
			if (isDataModification && tableMetadata != null && (insertJoin != null || deleteJoin != null))
			{
				// Its m array receives one schema entry per column of the insert's column list,
				// filled in the loop below.
				JoinNodePair targetJoin = null;

				if (insertJoin != null)
				{
					hCl targetTable = insertJoin.xz();
					targetJoin = new JoinNodePair(tableMetadata, insertJoin.h().Ru(), insertJoin.Ru(), (hCl)null, (Es)null, true);

					bool shouldUpdateJoinStructure = false;
					// The schema cache is looked up by the lower-cased name of the target table.
					Xs tableSchema = schemaCache.t(targetTable.V().ToLower());
					haD<haC> columns = insertJoin.Ru();

					// When the insert names no columns, every column of the cached schema is
					// appended in schema order and m is filled by position. For example, a
					// three-column schema adds three columns and fills m[0..2] from positions 0 to
					// 2. Otherwise each named column is looked up by its name.
					if (columns.w() == 0)
					{
						shouldUpdateJoinStructure = true;

						for (int i = 0; i < tableSchema.Y(); i++)
						{
							columns.Add(new hKE(targetTable, tableSchema.G(i)));
						}
					}

					for (int i = 0; i < columns.w(); i++)
					{
						if (shouldUpdateJoinStructure)
						{
							targetJoin.m[i] = tableSchema.L(i);
						}
						else
						{
							try
							{
								targetJoin.m[i] = tableSchema.P(columns.V(i).Y());
							}
							catch (Exception)
							{
								// When the name lookup throws, the entry comes from
								// ModelNormalizer.f using the periods separator, so the statement
								// is not aborted.
								targetJoin.m[i] = ModelNormalizer.f(targetTable, columns.V(i).Y(), factory.c);
							}
						}
					}
				}
				else if (deleteJoin != null)
				{
					// The delete path passes the subquery's column list for both column lists and
					// also passes its table and ctj.
					targetJoin = new JoinNodePair(tableMetadata, deleteJoin.G().Ru(), deleteJoin.G().Ru(), deleteJoin.xz(), ctj, true);
				}

				// modification is non-null here, because the enclosing condition requires
				// isDataModification.
				modification.M(tableMetadata);
				modification.a(targetJoin);
			}

			if (isDataModification)
			{
				// Modification also receives the S and g settings, which Ep parses with true as
				// the fallback. Retrieval gets neither.
				modification.t(factory.S);
				modification.V(factory.g);
				modification.d(factory.c);
				((ModelNormalizer)modification).q(factory.W);
				modification.tU(factory.b);
				modification.C(factory.P);
				modification.Y(factory.m);
				modification.X(factory.Q);
				modification.J(factory.cud);
				modification.K(factory.y);
				PrepareStatement(factory, queryNormalizer, modification);
			}
			else
			{
				retrieval.d(factory.c);
				retrieval.q(factory.W);
				retrieval.tU(factory.b);
				retrieval.C(factory.P);
				retrieval.Y(factory.m);
				retrieval.X(factory.Q);
				retrieval.J(factory.cud);
				retrieval.K(factory.y);
				PrepareStatement(factory, queryNormalizer, retrieval);
			}

			// documentKeys and affectedRows are assigned only when target metadata exists and jb()
			// is positive. Otherwise they keep their previous values, and AddResultRows takes its
			// null-keys branch while documentKeys is still null.
			if (isDataModification && tableMetadata != null && tableMetadata.jb() > 0)
			{
				documentKeys = modification.h();
				affectedRows = modification.r();
			}

			// Unlike PrepareAnalyticsQuery, which calls sqU.B directly, this path first checks
			// this.V() and lets a non-null result take the parameters.
			if (factory.J)
			{
				sqU transaction = this.V();

				if (transaction != null)
				{
					transaction.e(g, o);
				}
				else
				{
					sqU.B(o);
				}
			}
		}

		/// <summary>
		/// Searches a query for the correct query table.
		/// </summary>
		/// <param name="tableName">The table name.</param>
		/// <param name="query">The query.</param>
		/// <returns>The found query table.</returns>
		private hCl FindQueryRecursive(string tableName, InputQuery query)
		{
			// Depth-first search. A direct AF lookup comes first. For an hUO query, each table of
			// N() and each join clause of Rg() is then examined: the method follows the table's
			// chain through Ng/r up to the first entry where NN holds and recurses into that
			// entry's e() query. It returns the first match found, or null.
			hCl inspection = query.AF(tableName);

			if (inspection != null)
			{
				return inspection;
			}

			if (query is QueryInspection)
			{
				QueryInspection selectQuery = (QueryInspection)query;

				// The using blocks dispose each enumerator even when a match returns early.
				using (haa<hCl> tables = selectQuery.N().e())
				{
					while (tables.MoveNext())
					{
						hCl table = tables.Current;

						if (table.NN())
						{
							inspection = FindQueryRecursive(tableName, table.e());
							if (inspection != null)
							{
								return inspection;
							}
						}

						hCl link = table;

						while (link.Ng())
						{
							hCl next = link.r();

							if (next.NN())
							{
								inspection = FindQueryRecursive(tableName, next.e());
								if (inspection != null)
								{
									return inspection;
								}

								// Leaves only the chain walk, so the next table of N() is still
								// searched.
								break;
							}

							link = next;
						}
					}
				}

				using (haa<QueryClause> joins = selectQuery.Rg().e())
				{
					while (joins.MoveNext())
					{
						QueryClause clause = joins.Current;
						hCl table = clause.a();

						if (table.NN())
						{
							inspection = FindQueryRecursive(tableName, table.e());
							if (inspection != null)
							{
								return inspection;
							}

							// This break leaves the join enumeration itself, so any join clauses
							// after this one are not searched.
							break;
						}

						hCl link = table;

						while (link.Ng())
						{
							hCl next = link.r();

							if (next.NN())
							{
								inspection = FindQueryRecursive(tableName, next.e());
								if (inspection != null)
								{
									return inspection;
								}

								break;
							}

							link = next;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Retrieves the schemas of the tables within the query and prepares the statement for the configured service.
		/// </summary>
		/// <param name="factory">The action factory containing the required information about the action.</param>
		/// <returns>Whether the statement inserts from or deletes by a query.</returns>
		internal bool ResolveSchemas(ModelActionFactory factory)
		{
			RuleCollection schemaCache = null;
			ModelColumnList columnList = null;
			bs tableMetadata = null;
			Join insertJoin = null;
			hKV deleteJoin = null;
			bool hasInsertQuery = false;
			bool hasDeleteQuery = false;
			hUJ insertQuery = null;
			hUJ deleteQuery = null;

			// Insert and delete subqueries are considered only when factory.J is set. The insert
			// is taken from yl, or from yH when yl is null.
			if (factory.J)
			{
				insertJoin = userQuery.yl() != null ? userQuery.yl() : userQuery.yH();
				hasInsertQuery = insertJoin != null && insertJoin.h() != null;
				insertQuery = hasInsertQuery ? insertJoin.h() : null;
				deleteJoin = userQuery.yQ();
				hasDeleteQuery = deleteJoin != null && deleteJoin.G() != null;
				deleteQuery = hasDeleteQuery ? deleteJoin.G() : null;
			}

			try
			{
				// The schemas of the main tree are gathered first. The source query's schemas are
				// merged in only when its table fails the hCD.a check.
				schemaCache = factory.i.lo(factory.Y);

				if (insertQuery != null && insertQuery.xz() != null && !hCD.a(insertQuery.xz().V()))
				{
					RuleCollection querySchemas = factory.i.lo(insertQuery);
					lOU schemaNames = querySchemas.t();

					while (schemaNames.gF())
					{
						string schemaName = (string)schemaNames.gu();
						schemaCache.i(schemaName, querySchemas.t(schemaName));
					}
				}

				// The column list is told whether the service setting matches "Analytics", and
				// whether a Dataverse value was given.
				columnList = new ModelColumnList(InternalUtils.PY(factory.G, "Analytics"), tracer);
				columnList.X(factory.cub);
				columnList.h(factory.W);
				columnList.M(factory.b);
				columnList.a(factory.cua != null);
				columnList.d(factory.cua);

				lOU cachedTables = schemaCache.t();

				while (cachedTables.gF())
				{
					string tableName = (string)cachedTables.gu();

					// Tables flagged by hCD.a or hCD.q are not registered. A table found in the
					// tree is also skipped when its S() is non-null or its upper-cased name starts
					// with one of the three derived-table prefixes. A table not found in the tree
					// is still registered.
					if (hCD.a(tableName) || hCD.q(tableName))
					{
						continue;
					}

					hCl table = FindQueryRecursive(tableName, factory.Y);

					if (table != null)
					{
						if (table.S() != null)
						{
							continue;
						}

						string referenceName = table.V().ToUpper();

						if (referenceName.StartsWith("NESTED_QUERY") || referenceName.StartsWith("NESTED_JOIN") || referenceName.StartsWith("VALUES_DERIVED_TABLE"))
						{
							continue;
						}
					}

					columnList.X((Es)factory.i, tableName);
				}
			}
			catch (Exception ex)
			{
				// Any failure while gathering schemas or building the column list surfaces as an
				// ODBCException, with the original error kept as the inner exception.
				throw new ODBCException("Couchbase", "Could not retrieve schemas from query: " + InternalUtils.vB(ex), ex);
			}

			// Target metadata is fetched only for a subquery-driven insert or delete. The insert's
			// table wins when both exist.
			if (factory.J && (insertQuery != null || deleteQuery != null))
			{
				bV metadata = factory.i.Hv();
				hCl targetTable = null;

				if (insertQuery != null)
				{
					targetTable = insertQuery.xz();
				}
				else if (deleteQuery != null)
				{
					targetTable = deleteQuery.xz();
				}

				// Metadata is looked up only when the target table passes hCD.a. Lookup failures
				// are reported as ODBCException.
				if (targetTable != null && hCD.a(targetTable.V()))
				{
					try
					{
						tableMetadata = metadata.a(targetTable);
					}
					catch (Exception ex)
					{
						throw new ODBCException("Couchbase",
							"Could not open source table: " + InternalUtils.vB(ex), ex);
					}
				}
			}

			// Only the analytics branch ignores tableMetadata. Any other service value goes to
			// PrepareQuery.
			if (InternalUtils.PY(factory.G, "analytics"))
			{
				PrepareAnalyticsQuery(factory, schemaCache, columnList);
			}
			else
			{
				PrepareQuery(factory, schemaCache, columnList, tableMetadata);
			}

			// True for an insert whose join has an h() query or a delete whose join has a G()
			// query. Ep uses it to decide whether results are reported per document.
			bool hasTargetQuery = hasInsertQuery || hasDeleteQuery;

			return hasTargetQuery;
		}

		/// <summary>
		/// Executes the user's query or statement.
		/// </summary>
		/// <param name="command">The command.</param>
		public void Ep(lbI command)
		{
			this.U(command);

			bool isStatement = ((Er)command.cI("statement")).EE();
			userQuery = (Query)command.cI("query");
			// Passed to rP.N to set the schemaonly flag that PrepareStatement writes.
			int behavior = (int)command.cI("behavior");

			ModelActionFactory factory = new ModelActionFactory();
			// Setting J makes translation errors propagate and lets PrepareStatement write the
			// parameters.
			factory.J = true;
			factory.E = !InternalUtils.PY(o.cs("TypeDetectionScheme"), "none");
			factory.i = (Ch)command.cI("connection");
			factory.Y = userQuery.Rn();
			factory.G = o.cs("CouchbaseService");
			factory.cua = sGF.Z(o.cs("Dataverse"));
			factory.c = o.cs("PeriodsSeparator");
			factory.W = o.cs("ChildSeparator");
			factory.cub = o.cs("FlavorSeparator");
			factory.b = o.cs("DataverseSeparator");
			factory.P = o.cs(sGF.A).Equals("true");
			factory.m = o.cs(sGF.ctu).Equals("true");
			factory.Q = o.cs(sGF.ctt).Equals("true");
			factory.cud = o.cs(sGF.G).Equals("true");
			factory.S = InternalUtils.PL(o.cs(sGF.ctv), true);
			factory.g = InternalUtils.PL(o.cs(sGF.c), true);
			factory.y = InternalUtils.PL(o.cs("ExposeTTL"), false);
			factory.o = InternalUtils.PL(o.cs("FlexibleSchemas"), false);
			factory.A = rP.N(behavior);
			// -1 is the fallback when MaxColumnNameSize does not parse.
			factory.u = InternalUtils.PU(o.cs("MaxColumnNameSize"), -1);
			factory.cuc = InternalUtils.PL(o.cs("NewChildJoinsMode"), false);
			factory.f = this.N;
			tracer = factory.i.HE();

			bool hasTargetQuery = false;
			hCJ statementType = userQuery.Rp();
			// A raw statement is never treated as a data modification, whatever type its parsed
			// query reports, so it takes the read path.
			bool isDataModification = !isStatement && (statementType == hCJ.Update || statementType == hCJ.Delete || statementType == hCJ.Upsert || statementType == hCJ.Insert);

			if (!isDataModification)
			{
				this.a();

				// When cth is set after this.a(), the method returns before preparing or sending
				// anything. rows@next, parsed with 0 as the fallback, is used only when cth.nT()
				// holds.
				if (cth != null)
				{
					int nextRow = InternalUtils.PU(g.cb("rows@next"), 0);

					if (cth.nT())
					{
						this.a(nextRow);
					}
					else
					{
						base.r();
					}

					return;
				}
			}

			if (isStatement)
			{
				// Raw statements skip schema resolution, so hasTargetQuery stays false and this
				// call records no document keys.
				PopulateStatementParameters(factory.E);
			}
			else
			{
				hasTargetQuery = ResolveSchemas(factory);
			}

			QueryScopeStack scope = new QueryScopeStack();

			if (isDataModification)
			{
				Results[] rows = null;
				ODBCException error = null;

				try
				{
					// ODBCException errors are held instead of thrown, so that subquery-driven
					// statements can report them per document. Other exception types propagate at
					// once.
					rows = command.bx((QueryCommandFactory)scope, o);
				}
				catch (ODBCException ex)
				{
					error = ex;
				}

				string keyColumn = sGF.S(factory.c);
				StringDictionary processedKeys = new StringDictionary();
				int affectedRowCount = 0;

				if (rows != null)
				{
					foreach (Results row in rows)
					{
						// A row is counted only when ng accepts both its @isschema value and its
						// sGF.cto value. The same test picks the rows echoed back below.
						if (InternalUtils.ng(row.cs("@isschema")) && InternalUtils.ng(row.cs(sGF.cto)))
						{
							string key = row.cs(keyColumn);
							processedKeys.i(key, key);
							affectedRowCount++;
						}
					}
				}

				// Subquery-driven statements report per-document rows even after a failure. All
				// others rethrow the held error before writing anything.
				if (hasTargetQuery)
				{
					AddResultRows(command, factory, processedKeys, error);
				}
				else
				{
					if (error != null)
					{
						throw error;
					}

					// The affected-row count goes out first, followed by one row for each
					// qualifying result row.
					command.bj("@affectedrows", "" + affectedRowCount);
					command.nb();

					foreach (Results row in rows)
					{
						if (InternalUtils.ng(row.cs("@isschema")) && InternalUtils.ng(row.cs(sGF.cto)))
						{
							command.nH().cz(true);
							command.nH().cv(row);
							command.nb();
						}
					}
				}
			}
			else
			{
				// Reads turn on the row buffer before running the query and positioning at row 1.
				o.Dl("userowbuffer", "true");
				L(scope);
				this.a(1);
			}
		}

		/// <summary>
		/// Adds a result row for each document affected by a statement that inserts from or deletes by a query.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="factory">The action factory containing the required information about the action.</param>
		/// <param name="processedKeys">The keys of the documents the service reported as processed.</param>
		/// <param name="error">The error of the execution, if any.</param>
		private void AddResultRows(lbI command, ModelActionFactory factory, StringDictionary processedKeys, ODBCException error)
		{
			// Each status row holds six values in this order: a true/false flag, a code, a
			// message, a detail, a count and the document key.
			bV results = factory.i.Hv();
			string errorMessage = error != null ? InternalUtils.vB(error) : null;
			bool succeeded = error == null;
			string action = null;
			lOD row;

			// action stays null for an insert taken from yH, which is then handled by the creation
			// branches.
			if (userQuery.yl() != null)
			{
				action = "CREATED";
			}
			else if (userQuery.yQ() != null)
			{
				action = "DELETED";
			}

			// Without recorded keys, success yields one CREATED row with count 1 for each
			// processed key. Failure yields a single duplicate-key row with a null key; the held
			// error's text is not used here.
			if (documentKeys == null)
			{
				if (succeeded)
				{
					lOU keys = InternalUtils.vg<string, string>(processedKeys);

					while (keys.gF())
					{
						string key = (string)keys.gu();
						row = new lOD();
						row.Add("true");
						row.Add("0");
						row.Add("");
						row.Add("CREATED");
						row.Add("1");
						row.Add(key);
						AddResultRow(results, row);
					}
				}
				else
				{
					row = new lOD();
					row.Add("false");
					row.Add("400");
					row.Add("Could not insert row");
					row.Add("Duplicate primary key");
					row.Add("0");
					row.Add((object)null);
					AddResultRow(results, row);
				}
			}
			else if (succeeded)
			{
				// With affectedRows -1, every recorded key gets its own row, and the header counts
				// the keys found among the processed ones. For example, keys a, b, c with a and c
				// processed give AffectedRows 2, success rows for a and c, and a duplicate-key row
				// for b.
				if (affectedRows == -1)
				{
					command.bj("@isnonquery", "true");
					int createdCount = 0;
					for (int index = 0; index < documentKeys.xs(); index++)
					{
						if (processedKeys.ContainsKey(documentKeys.DR(index)))
						{
							createdCount++;
						}
					}
					command.bj("AffectedRows", "" + createdCount);
					command.nb();

					using (lOX<string> keys = documentKeys.K())
					{
						while (keys.MoveNext())
						{
							string key = keys.Current;
							row = new lOD();

							if (processedKeys.ContainsKey(key))
							{
								row.Add("true");
								row.Add("0");
								row.Add("");
								row.Add("CREATED");
								row.Add("1");
							}
							else
							{
								row.Add("false");
								row.Add("400");
								row.Add("Could not insert row");
								row.Add("Duplicate primary key");
								row.Add("0");
							}

							row.Add(key);
							AddResultRow(results, row);
						}
					}
				}
				else if ("DELETED".Equals(action))
				{
					// A key counts as deleted when it starts with any processed key, so processed
					// "k1" matches "k1x". Every row is a success row whose count is 1 or 0. The
					// processed-key enumerator is rebuilt for each key because it is used up by
					// the scan.
					using (lOX<string> keys = documentKeys.K())
					{
						while (keys.MoveNext())
						{
							string key = keys.Current;
							lOU processed = InternalUtils.vg<string, string>(processedKeys);
							bool isDeleted = false;

							while (processed.gF())
							{
								if (key.StartsWith((string)processed.gu()))
								{
									isDeleted = true;
									break;
								}
							}

							row = new lOD();
							row.Add("true");
							row.Add("0");
							row.Add("");
							row.Add("DELETED");
							row.Add(isDeleted ? "1" : "0");
							row.Add(key);
							AddResultRow(results, row);
						}
					}
				}
				else if (processedKeys.ContainsKey(documentKeys.DR(0)))
				{
					row = new lOD();
					row.Add("true");
					row.Add("0");
					row.Add("");
					row.Add("CREATED");
					row.Add("" + affectedRows);
					row.Add(documentKeys.DR(0));
					AddResultRow(results, row);
				}
				else
				{
					row = new lOD();
					row.Add("false");
					row.Add("400");
					row.Add("Could not insert row");
					row.Add("Primary key does not correspond to any parent document");
					row.Add("0");
					row.Add(documentKeys.DR(0));
					AddResultRow(results, row);
				}
			}
			else if (affectedRows == -1)
			{
				// On failure with affectedRows -1, each recorded key gets a failure row carrying
				// the error text.
				for (int i = 0; i < documentKeys.xs(); i++)
				{
					row = new lOD();
					row.Add("false");
					row.Add("400");
					row.Add("Failed to create row");
					row.Add(errorMessage);
					row.Add("0");
					row.Add(documentKeys.DR(i));
					AddResultRow(results, row);
				}
			}
			else
			{
				// On any other failure, a single failure row is written for the first recorded
				// key.
				row = new lOD();
				row.Add("false");
				row.Add("400");
				row.Add("Failed to create child rows");
				row.Add(errorMessage);
				row.Add("0");
				row.Add(documentKeys.DR(0));
				AddResultRow(results, row);
			}
		}

		/// <summary>
		/// Adds a row to the results.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="row">The row values.</param>
		private static void AddResultRow(bV results, lOD row)
		{
			try
			{
				// Any failure while adding a row is rethrown as an ODBCException, keeping the
				// original as the inner exception.
				results.M(bV.bea, row);
			}
			catch (Exception ex)
			{
				throw new ODBCException("Couchbase", "Failed to create results row: " + lZh.B(ex), ex);
			}
		}
	}
}

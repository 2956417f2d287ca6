/*
 * Prepares how a BigQuery command will run, and writes rows of procedure, parameter and dataset
 * metadata. BigQueryInsertCommand.OnBeforeExecute loads settings and tries to resume a job. It
 * then gathers schemas through LoadTableSchemas, pushes them and other settings into
 * ConnectionRegistry, and picks one path: a translated SQL job, a read prepared by
 * PrepareReadRequest, or an immediate BigQueryWriter run. LoadTableSchemas must run before
 * ContinueOnError and UsesJobInsert are computed, because it sets hasNestedQuery, nestedQuery and,
 * for CREATE statements, Action. The three loader classes resolve project and dataset from
 * arguments and context overrides, expand empty values by listing through BigQueryCommand, and
 * write rows into the shared ConnectionContext, calling YF after each row.
 */
using System;

namespace BigQueryConnector
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// Decides, before execution, whether a statement runs as one SQL job, as a page read or
	/// through a writer. The result is left in Operation, UsesJobInsert and the Arguments record.
	/// </summary>
	internal class BigQueryInsertCommand : BigQueryPageReader
	{
		/// <summary>
		/// Starts empty, so PrepareReadRequest's f() == 0 test can tell that no schema was resolved
		/// and fetch one itself.
		/// </summary>
		private NameMap<string, TableSchema> tableSchemas = new NameMap<string, TableSchema>();
		/// <summary>
		/// Set only by LoadTableSchemas, for an UPDATE, INSERT or DELETE that carries a source
		/// query. When set, it rules out the DML-insert and bulk-change job paths.
		/// </summary>
		private bool hasNestedQuery;
		private QueryNode nestedQuery;

		protected internal override void OnBeforeExecute()
		{
			base.LoadSettings();

			// Read once here and reused by the DML-insert test and by both writer paths.
			string insertStrategy = this.Arguments.qV("InsertStrategy");
			// An absent UnnestArrays becomes "none". Unnesting is enabled only when BY matches the
			// value against "data".
			string unnestArrays = StringUtils.BP(this.Arguments.qV("UnnestArrays"), "none");
			retryUnnestData = StringUtils.BY(unnestArrays, "data");

			// When ParamHelper.f(Behavior) holds, the storage API is turned off and the
			// QueryPageBuffer entry in Context is set to null before any read is prepared.
			if (ParamHelper.f(Behavior))
			{
				useStorageApi = false;
				Context.da("QueryPageBuffer", null);
			}

			// The iterator is restored before TryResumeJob, and a resumed job returns at once, so
			// none of the planning below runs for it.
			RestoreIterator();

			if (TryResumeJob())
			{
				return;
			}

			// Unnesting rejects passthrough and requires Query.G() to be non-null. The planner is
			// built after SetDatasetContext, so it sees the current dataset settings.
			if (retryUnnestData)
			{
				if (base.isQueryPassthrough)
				{
					throw new BigQueryException("GoogleBigQuery", "Query passthrough is not supported with data unnesting");
				}

				if (Query.G() == null)
				{
					throw new BigQueryException("GoogleBigQuery", "Only SELECT statements are supported with data unnesting");
				}

				base.SetDatasetContext();

				UnnestPlanner planner = new UnnestPlanner(Query.G(), ConnectionWrapper, this.Arguments.qV("DataProjectId"), this.Arguments.qV("DatasetId"));
				planner.N();
			}

            // Reset before LoadTableSchemas, so that a source query from an earlier run of this
            // instance cannot leak into ContinueOnError.
            hasNestedQuery = false;
			nestedQuery = null;

			// Any schema failure is rethrown as a BigQueryException that keeps the original as its
			// inner exception.
			try
			{
				LoadTableSchemas();
			}
			catch (Exception ex)
			{
				throw new BigQueryException("GoogleBigQuery", "Get table schema failed: " + StringUtils.sA(ex), ex);
			}

			// Case-sensitive lookup.
            string caseSensitiveTable = null;
            // With case-sensitive tables on, the registry's name for the target node becomes
            // TableId and later DestinationTable. An empty result falls back to the Table
            // argument.
            if (Connection.Pj("SupportCaseSensitiveTables", false))
            {
                caseSensitiveTable = this.ConnectionRegistry.Bt(Query.k());
            }

            this.Arguments.dV("TableId", StringUtils.bJ(caseSensitiveTable) ? this.Arguments.qV("Table") : caseSensitiveTable);

			base.SetDatasetContext();

			// Every branch below may translate the query through ConnectionRegistry, so project,
			// dataset, passthrough flag, schemas, partition filter, sample percent and parameters
			// are all set first.
			this.ConnectionRegistry.m(this.Arguments.qV("DataProjectId"));
			this.ConnectionRegistry.I(this.Arguments.qV("DatasetId"));
			this.ConnectionRegistry.r(base.isQueryPassthrough);
			this.ConnectionRegistry.X(tableSchemas);
            this.ConnectionRegistry.D(StringUtils.Bv(this.Arguments.qV("InsertPartitionFilter"), false));
			this.ConnectionRegistry.t(StringUtils.Bs(this.Arguments.qV("TableSamplePercent"), -1));
            this.ConnectionRegistry.U(QueryParameters);
			
            // Errors are tolerated only when there is a source query whose text IsTempOrViewTable
            // does not match.
            ContinueOnError = hasNestedQuery && !BigQueryWriter.IsTempOrViewTable(BigQueryWriter.GetQueryText(nestedQuery));

			// Example: a Post with InsertStrategy "dml" and no source query sets isDmlInsert.
			// Under Standard SQL without passthrough, UsesJobInsert then becomes true and the
			// statement is translated and run as one job. A "Create" action, set by
			// LoadTableSchemas, takes the same path.
			bool isDmlInsert = !hasNestedQuery && this.Action.Equals("Post") && insertStrategy.Equals("dml");
			bool isBulkChange = !hasNestedQuery && (this.Action.Equals("Delete") || this.Action.Equals("Merge"));
			UsesJobInsert = !this.useLegacySql && !base.isQueryPassthrough &&
				(isBulkChange || isDmlInsert || ContinueOnError || this.Action.Equals("Create"));

			if (UsesJobInsert)
            {
				// Only data manipulation commands should be sent to BigQuery's SQL engine.
				CommandSource tableNode = Query.k();

                // A null target node means the statement cannot be sent as a job, and the action
                // name is reported in the error.
                if (tableNode == null)
                {
                    throw BigQueryMessages.CreateException("GoogleBigQueryAdoSysData", "The operation '{0}' is not supported for Google BigQuery.", this.Action);
                }

                switch (Query.X())
				{
				case NodeKind.INSERT:
				case NodeKind.UPDATE:
				case NodeKind.DELETE:
				case NodeKind.MERGE:
				case NodeKind.CREATE_TABLE:
				case NodeKind.CREATE_VIEW:
					break;
				default:
					throw new BigQueryException("GoogleBigQuery", "Only the following DML statements are supported: INSERT, UPDATE, DELETE, MERGE, CREATE TABLE, CREATE VIEW");
				}

				// The node's own table name is used unless the case-sensitive lookup found a name.
				string destinationTable = tableNode.iu().v();
				if (!StringUtils.bJ(caseSensitiveTable))
				{
					destinationTable = caseSensitiveTable;
				}

                this.Arguments.dV("DestinationTable", destinationTable);
				// The translated text replaces Query. Legacy SQL is forced off, which is
				// consistent with the !useLegacySql guard on this branch.
				this.Arguments.dV("Query", this.ConnectionRegistry.p(Connection, Context, Query));
				this.Arguments.dV("useLegacySql", "false");
				this.Arguments.dV("priority", "INTERACTIVE");

				if (logger != null)
				{
					logger.o(2, LogCategory.Ym, "Finished translating input query into BigQuery syntax.");
					logger.o(2, LogCategory.Ym, "Normalized input query: [{0}].", Query.k().ToString());
					logger.o(2, LogCategory.Ym, "Output query: [{0}].", this.Arguments.qV("Query"));
				}

				// Only this path sets a real Operation. The writer paths below leave it null
				// because the writer has already run inside this method.
				Operation = new BigQueryDmlActivity();
            }
            else if (Action.Equals("Get") || base.isQueryPassthrough)
			{
				PrepareReadRequest();
			}
			else if (Action.Equals("Post"))
			{
				// Inserts that are not sent as jobs run here through RunInsertSelect, using the
				// resolved schemas for the row values.
				BigQueryWriter writer = new BigQueryWriter(Context, this.Arguments, Connection, Query, QueryParameters, insertStrategy);
				writer.SetRowValues(tableSchemas);
				writer.RunInsertSelect();
				Operation = null;
			}
			else if (!useLegacySql && (Action.Equals("Merge") || Action.Equals("Delete")))
			{
				// Streaming inserts cannot serve bulk Merge or Delete, so they are rejected before
				// a writer is built.
				if (insertStrategy.Equals("streaming"))
				{
					throw new BigQueryException("GoogleBigQuery", "InsertMode=Streaming is not compatible with bulk UPDATE/DELETE statements");
				}

				BigQueryWriter writer = new BigQueryWriter(Context, this.Arguments, Connection, Query, QueryParameters, insertStrategy);
				writer.SetRowValues(tableSchemas);

				if (Action.Equals("Merge"))
				{
					writer.RunBulkUpdate();
				}
				else
				{
					writer.RunBulkDelete();
				}

				Operation = null;
			}
			else
			{
				// Reached by any other action, and by Merge or Delete under Legacy SQL.
				throw BigQueryMessages.CreateException("GoogleBigQueryAdoSysData", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", Action);
			}
		}

		/// <summary>
		/// Resolves schemas for the statement's target and records any source query. For CREATE
		/// TABLE and CREATE VIEW it also rewrites Action to "Create", which OnBeforeExecute relies
		/// on when computing UsesJobInsert.
		/// </summary>
		private void LoadTableSchemas()
		{
			bool resolveSchema = false;
			CommandSource tableNode = null;
            NodeKind kind = Query.X();

			if (!base.isQueryPassthrough)
			{
				if (kind == NodeKind.CREATE_TABLE)
				{
					tableNode = Query.E().L();
					Action = "Create";
				}
				else if (kind == NodeKind.CREATE_VIEW)
				{
					tableNode = Query.r().f();
					Action = "Create";
				}
			}

			// Statements other than CREATE, and all passthrough statements, use Query.k() as the
			// target.
			if (tableNode == null)
			{
				tableNode = Query.k();
			}

			// Schemas are resolved only without passthrough and with a target node. Under Legacy
			// SQL, the target must also be a QueryNode.
			if (!(base.isQueryPassthrough || tableNode == null))
			{
				resolveSchema = tableNode is QueryNode || !useLegacySql;
			}

			if (resolveSchema)
			{
                ResultSchemaBuilder schemaBuilder = new ResultSchemaBuilder(ConnectionWrapper, ConnectionWrapper.Td(), ConnectionWrapper.To(), retryUnnestData);

                // Case-sensitive lookup.
                if (Connection.Pj("SupportCaseSensitiveTables", false))
                {
                    schemaBuilder.SetUseOriginalNames(true);
                }

                // The target is registered in a fresh TableScope, and the schemas are then read
                // back from the scope the builder finds for it.
                schemaBuilder.RegisterTable(tableNode, new TableScope(null), null);

				tableSchemas = schemaBuilder.FindTableScope(tableNode).GetSchemas();
			}

			if (!base.isQueryPassthrough)
			{
				// These tests check different statement kinds, so at most one of them can be true.
				bool hasUpdateSource = Query.X() == NodeKind.UPDATE && Query.ul().X() != null;
				bool hasInsertSource = Query.X() == NodeKind.INSERT && Query.uh().k() != null;
				bool hasDeleteSource = Query.X() == NodeKind.DELETE && Query.uu().L() != null;

				if (hasUpdateSource)
				{
					hasNestedQuery = true;
					nestedQuery = Query.ul().X();
				}
				else if (hasInsertSource)
				{
					hasNestedQuery = true;
					nestedQuery = Query.uh().k();
				}
				else if (hasDeleteSource)
				{
					hasNestedQuery = true;
					nestedQuery = Query.uu().L();
				}
			}

			// Schemas of the source query are merged in, and an existing key is overwritten. The
			// source is read from nestedQuery, whichever statement it came from.
			if (nestedQuery != null && nestedQuery.iu() != null && !ConditionFactory.G(nestedQuery.iu().v()))
			{
				// The source's schemas come from Connection.Sl and are copied into tableSchemas
				// key by key.
				NameMap<string, TableSchema> nestedSchemas = Connection.Sl((CommandSource)nestedQuery);
				DictionaryCursor cursor = nestedSchemas.J();
				while (cursor.go())
				{
					string key = (string)cursor.gd();
					tableSchemas.X(key, nestedSchemas.X(key));
				}
			}
		}

		/// <summary>
		/// Fills Arguments for a read and then starts it in one of three ways. The query is
		/// translated only when no Query argument exists, so a query the caller supplied is kept as
		/// it is.
		/// </summary>
		private void PrepareReadRequest()
		{
			if (StringUtils.bJ(Arguments.qV("Query")))
			{
				Arguments.dV("Query", ConnectionRegistry.t(Connection, Query, ParseConnectionOptions(Connection), Behavior, retryUnnestData));

				if (logger != null)
				{
					logger.o(2, LogCategory.Ym, "Finished translating input query into BigQuery syntax.");

			        if (Query.k() != null)
					{
						logger.o(2, LogCategory.Ym, "Normalized input query: [{0}].", Query.k().ToString());
					}
					else
					{
						logger.o(2, LogCategory.Ym, "Input query - Not normalized: [{0}].", Query.h());
					}

					logger.o(2, LogCategory.Ym, "Output query: [{0}].", Arguments.qV("Query"));
				}
			}

			// Indexed lists are written only when no JobId exists. Example: overrides {a: INT64,
			// b: STRING} yield TypeOverrideAlias 0=a, TypeOverrideType 0=INT64, TypeOverrideAlias
			// 1=b, TypeOverrideType 1=STRING, in the order the cursor gives.
			if (StringUtils.bJ(Arguments.qV("JobId")))
			{
                NameMap<string, string> typeOverrides = ConnectionRegistry.W();

                if (typeOverrides != null)
				{
					int index = 0;
					DictionaryCursor aliases = typeOverrides.J();
					while (aliases.go())
					{
						string alias = (string)aliases.gd();
						Arguments.SP("TypeOverrideAlias", alias, index);
						Arguments.SP("TypeOverrideType", typeOverrides.X(alias), index);
						index++;
					}
				}

                NameMap<string, string> keyColumns = ConnectionRegistry.O();

                if (keyColumns != null)
				{
					int index = 0;
					DictionaryCursor columns = keyColumns.J();
					while (columns.go())
					{
						string column = (string)columns.gd();
						Arguments.SP("KeyColumns", column, index);
						index++;
					}
				}
			}

			// Stored in the registry so that later page reads follow the same choice.
			bool canReadDirectly = ConnectionRegistry.O(Query, useStorageApi);
			ConnectionRegistry.J(canReadDirectly);
			
			if (!base.isQueryPassthrough)
			{
				// Column metadata is built only when qe("ColumnQueryMeta") is 0, using the legacy
				// routine or the Standard SQL one.
				if (Arguments.qe("ColumnQueryMeta") == 0)
				{
					if (useLegacySql)
					{
						ConnectionRegistry.J(Arguments.qV("Query"), Query, Arguments);
					}
					else
					{
						ConnectionRegistry.c(Query, Arguments, ConnectionRegistry.p());
					}
				}

				if (Query.G() != null && Query.G().b() != null)
				{
					int limit = Query.G().y();

					// Only a limit of zero or more is passed on; for example, 100 becomes
					// ReadLimit "100".
					if (limit >= 0)
					{
						Arguments.dV("ReadLimit", limit + "");
					}
				}

				if (StringUtils.bJ(Arguments.qV("JobID")) && (canReadDirectly || retryUnnestData))
				{
					// Schemas are fetched here only if LoadTableSchemas left none. A failure is
					// reported as a SchemaException.
					if (tableSchemas.f() == 0)
					{
						try
						{
							tableSchemas = Connection.Sl((CommandSource)Query.G());
						}
						catch (Exception ex)
						{
							throw new SchemaException("Get table schema failed, " + ErrorFormatter.Q(ex));
						}
					}

					// The schema is looked up by the target name in lower case, and its fields set
					// the column metadata.
					TableSchema tableSchema = tableSchemas.X(Query.k().iu().c().ToLower());
					SetFieldSchemaMeta(tableSchema.r(), null, false);
				}
			}

			// Without passthrough, with no JobId and with a direct read allowed, the first page is
			// prepared. Otherwise, passthrough or a non-empty DestinationTable runs a query job.
			// Every remaining case builds a job request.
			if (!(base.isQueryPassthrough || !StringUtils.bJ(Arguments.qV("JobId")) || !canReadDirectly))
			{
				PrepareFirstPageRequest(useStorageApi, retryUnnestData);
			}
			else if (base.isQueryPassthrough || !StringUtils.bJ(Arguments.qV("DestinationTable")))
			{
				ExecuteQueryJob(useStorageApi, retryUnnestData);
			}
			else
			{
				PrepareJobRequest(useStorageApi);
			}
		}
	}

    /// <summary>
    /// Writes one row per routine parameter into Routine, walking every project, dataset and
    /// routine that the filters leave open.
    /// </summary>
    internal class ProcedureParameterLoader : IBigQueryActivity
    {
    	public ConnectionContext Routine;

    	public string GetParameterKey()
    	{
    		string key = "";
            return key;
    	}

		/// <summary>
		/// Writes the ids into args, which is shared across calls and overwritten each time, then
		/// fetches the parameter records with GetRoutineSchemaJob. Nameless parameters are skipped
		/// without using an ordinal: for parameters a, (unnamed), b the ordinals are 0 and 1.
		/// </summary>
		private void AddParameters(ConnectionContext context, ConfigRecord args, string projectId, string datasetId, string routineId, string procedureName)
		{
			args.dV("DataProjectId", projectId);
			args.dV("DatasetId", datasetId);
			args.dV("RoutineId", routineId);

			ConfigRecord[] parameters = context.dP(new GetRoutineSchemaJob(), args);

            if (parameters.Length == 0)
            {
                return;
            }

            int ordinal = 0;
            foreach (ConfigRecord parameter in parameters)
			{
				string name = StringUtils.BP(parameter.qV("name"), "");
				if (StringUtils.bJ(name))
				{
					continue;
				}
				
				// A missing mode is treated as IN.
				string mode = StringUtils.BP(parameter.qV("mode"), "IN");
				
				string argumentKind = parameter.qV("argumentKind");
				// Parameters of kind ANY_TYPE are reported with the type String rather than their
				// typeKind.
				if (StringUtils.BY(argumentKind, "ANY_TYPE"))
				{
					AddParameterRow(procedureName, name, "String", mode, ordinal, projectId, datasetId);
				}
				else
				{
					string dataType = parameter.qV("dataType_typeKind");
					AddParameterRow(procedureName, name, dataType, mode, ordinal, projectId, datasetId);
				}
				
				ordinal++;				
			}
		}

        /// <summary>
        /// CatalogName, SchemaName and ProcedureName from the context override the argument values.
        /// SplitTableName's result is then read back as project, dataset and routine filter.
        /// </summary>
        public void LoadParameters(ConnectionContext context)
        {
            Routine = context;

            ConfigRecord args = BigQueryCommand.CreateArguments(context, true);
            BigQueryCommand.ApplyDefaults(args, null, null);

        	string projectId = args.qV("DataProjectId");
        	string datasetId = args.qV("DatasetId");
			
			if (!StringUtils.bJ(context.qd("CatalogName")))
			{
				projectId = context.qd("CatalogName");
			}
			if (!StringUtils.bJ(context.qd("SchemaName")))
			{
				datasetId = context.qd("SchemaName");
			}

			bool useLegacySql = StringUtils.Bv(args.qV("useLegacySQL"), true);
			string procedureName = args.qV("ProcedureName");
			if (!StringUtils.bJ(context.qd("ProcedureName")))
			{
				procedureName = context.qd("ProcedureName");
			}
			
            string[] nameParts = QueryResponseHandler.SplitTableName(projectId, datasetId, procedureName, useLegacySql);
			
            projectId = nameParts[0];
			datasetId = nameParts[1];
			string routineFilter = nameParts[2];
			
			// Each empty level is filled by listing: all projects, then the datasets of each
			// project, then the routines of each dataset.
			ConditionBatch<string> projects = new ConditionBatch<string>();
			if (!StringUtils.bJ(projectId))
			{
				projects.Add(projectId);
			}
			else
			{
				using (SetCursor<NamedItem> items = BigQueryCommand.ListProjects(Routine, args).N())
				{
					while (items.MoveNext())
					{
						projects.Add(items.Current.Id);
					}
				}
			}
			
			using (SetCursor<string> projectCursor = projects.N())
			{
				while (projectCursor.MoveNext())
				{
					string project = projectCursor.Current;

					ConditionBatch<string> datasets = new ConditionBatch<string>();
					if (!StringUtils.bJ(datasetId))
					{
						datasets.Add(datasetId);
					}
					else
					{
						using (SetCursor<NamedItem> items = BigQueryCommand.ListDatasets(Routine, args, project).N())
						{
							while (items.MoveNext())
							{
								datasets.Add(items.Current.Id);
							}
						}
					}

					using (SetCursor<string> datasetCursor = datasets.N())
					{
						while (datasetCursor.MoveNext())
						{
							string dataset = datasetCursor.Current;

							ConditionBatch<string> routines = new ConditionBatch<string>();
							if (!StringUtils.bJ(routineFilter))
							{
								routines.Add(routineFilter);
							}
							else
							{
								using (SetCursor<NamedItem> items = BigQueryCommand.ListProcedures(Routine, args, project, dataset).N())
								{
									while (items.MoveNext())
									{
										routines.Add(items.Current.Id);
									}
								}
							}

							using (SetCursor<string> routineCursor = routines.N())
							{
								while (routineCursor.MoveNext())
								{
									string routine = routineCursor.Current;

									// Rows carry the requested procedure name when one was given,
									// and otherwise the routine's own id.
									string routineName = procedureName;
									if (StringUtils.bJ(routineName))
									{
										routineName = routine;
									}

									AddParameters(Routine, args, project, dataset, routine, routineName);
								}
							}
						}
					}
				}
			}
        }

		/// <summary>
		/// IsRequired is always "true" and REQUIRED is passed to SetDataTypeMetadata. Schema and
		/// catalog columns are written only when non-empty, and YF is called after all values are
		/// set.
		/// </summary>
		private void AddParameterRow(string procedureName, string parameterName, string dataType, string direction, int ordinal, string projectId, string datasetId)
		{
			Routine.BZ("ParameterName", parameterName);
			Routine.BZ("ProcedureName", procedureName);
			Routine.BZ("other:dataType", dataType);
			Routine.BZ("Direction", direction);
			Routine.BZ("IsRequired", "true");
			Routine.BZ("Ordinal", ordinal + "");
			
			QueryResponseHandler.SetDataTypeMetadata(Routine.Yu(), dataType, "REQUIRED", false);

			if (!StringUtils.bJ(datasetId))
			{
				Routine.BZ("BaseSchemaName", datasetId);
				Routine.BZ("SchemaName", datasetId);
			}
			
			if (!StringUtils.bJ(projectId))
			{
				Routine.BZ("BaseCatalogName", projectId);
				Routine.BZ("CatalogName", projectId);
			}

			Routine.YF();
		}
    }

    /// <summary>
    /// Writes one row per procedure into Routine, listing projects and datasets when they are not
    /// given.
    /// </summary>
    internal class ProcedureLoader : IBigQueryActivity
    {
    	public ConnectionContext Routine;
    	
    	public string GetProcedureKey()
    	{
    		string key = "";
            return key;
    	}

		/// <summary>
		/// Catalog and schema come from each routine's own reference fields rather than from the
		/// ids passed in, and every row is typed PROCEDURE.
		/// </summary>
		public static void AddProcedureInfo(ConnectionContext context, ConfigRecord args, string projectId, string datasetId)
		{
			using (SetCursor<NamedItem> procedures = BigQueryCommand.ListProcedures(context, args, projectId, datasetId).N())
			{
				while (procedures.MoveNext())
				{
					NamedItem procedure = procedures.Current;
					context.BZ("BaseCatalogName", procedure.Data.qV("routineReference_projectId"));
					context.BZ("BaseSchemaName", procedure.Data.qV("routineReference_datasetId"));
					context.BZ("ProcedureName", procedure.Id);
					context.BZ("Description", procedure.Data.qV("description"));
					context.BZ("ProcedureType", "PROCEDURE");
					context.YF();
				}
			}
		}

        public void LoadProcedures(ConnectionContext context)
        {
			Routine = context;

            ConfigRecord args = BigQueryCommand.CreateArguments(context, true);
            BigQueryCommand.ApplyDefaults(args, null, null);

        	string projectId = args.qV("DataProjectId");
        	string datasetId = args.qV("DatasetId");
			
			if (!StringUtils.bJ(context.qd("CatalogName")))
			{
				projectId = context.qd("CatalogName");
			}
			if (!StringUtils.bJ(context.qd("SchemaName")))
			{
				datasetId = context.qd("SchemaName");
			}

			// A named procedure yields a single row built from the resolved names, with no listing
			// calls.
			if (!StringUtils.bJ(context.qd("ProcedureName")))
			{
				Routine.BZ("BaseCatalogName", projectId);
				Routine.BZ("BaseSchemaName", datasetId);
				Routine.BZ("ProcedureName", context.qd("ProcedureName"));
				Routine.YF();
				return;
			}

			// An empty project or dataset is expanded by listing, as in LoadParameters.
			ConditionBatch<string> projects = new ConditionBatch<string>();
			if (!StringUtils.bJ(projectId))
			{
				projects.Add(projectId);
			}
			else
			{
				using (SetCursor<NamedItem> items = BigQueryCommand.ListProjects(Routine, args).N())
				{
					while (items.MoveNext())
					{
						projects.Add(items.Current.Id);
					}
				}
			}
			
			using (SetCursor<string> projectCursor = projects.N())
			{
				while (projectCursor.MoveNext())
				{
					string project = projectCursor.Current;

					ConditionBatch<string> datasets = new ConditionBatch<string>();
					if (!StringUtils.bJ(datasetId))
					{
						datasets.Add(datasetId);
					}
					else
					{
						using (SetCursor<NamedItem> items = BigQueryCommand.ListDatasets(Routine, args, project).N())
						{
							while (items.MoveNext())
							{
								datasets.Add(items.Current.Id);
							}
						}
					}

					using (SetCursor<string> datasetCursor = datasets.N())
					{
						while (datasetCursor.MoveNext())
						{
							AddProcedureInfo(Routine, args, project, datasetCursor.Current);
						}
					}
				}
			}
        }
    }

    /// <summary>
    /// Writes one row per dataset, acting as the catalog and schema list, into Routine.
    /// </summary>
    internal class CatalogLoader : IBigQueryActivity
    {
    	public ConnectionContext Routine;
    	
    	public string GetCatalogKey()
    	{
    		string key = "";
            return key;
    	}

		/// <summary>
		/// When includeDriverCatalog is true and projectId matches the literal "EvdeFen", one fixed
		/// row is written and nothing is listed. Otherwise there is one row per listed dataset,
		/// with its location as other:region.
		/// </summary>
		private void AddDatasets(ConfigRecord args, string projectId, bool includeDriverCatalog)
		{
			if (includeDriverCatalog && StringUtils.BY(projectId, "EvdeFen"))
			{
				Routine.BZ("BaseSchemaName", "Google BigQuery");
				Routine.BZ("BaseCatalogName", "EvdeFen");
				Routine.YF();
				return;
			}
			
			using (SetCursor<NamedItem> datasets = BigQueryCommand.ListDatasets(Routine, args, projectId).N())
			{
				while (datasets.MoveNext())
				{
					NamedItem dataset = datasets.Current;
					Routine.BZ("BaseSchemaName", dataset.Id);
					Routine.BZ("BaseCatalogName", dataset.Data.qV("datasetReference_projectId"));
					Routine.BZ("other:region", dataset.Data.qV("location"));
					Routine.YF();
				}
			}
		}

        public void LoadCatalogs(ConnectionContext context)
        {
			Routine = context;
            ConfigRecord args = BigQueryCommand.CreateArguments(context, true);

			bool hideDriverCatalog = DbTypeMapper.c(Routine);
			
			// Without an OAuthAccessToken argument, a single row of "dummy" names is written and
			// no listing call is made.
			if (StringUtils.bJ(args.qV("OAuthAccessToken")))
			{
				Routine.BZ("CatalogName", "dummy");
				Routine.BZ("BaseCatalogName", "dummy");
				Routine.BZ("SchemaName", "dummy");
				Routine.BZ("BaseSchemaName", "dummy");
				Routine.YF();
				return;
			}

			string catalogName = context.qd("CatalogName");
			
			// A named catalog lists only its own datasets, and the fixed row is allowed unless
			// hideDriverCatalog is set.
			if (!StringUtils.bJ(catalogName))
			{
				AddDatasets(args, catalogName, !hideDriverCatalog);
			}
			else
			{
 				// With no catalog, the fixed row comes first unless hidden. The datasets of every
 				// listed project follow, with the fixed-row check turned off, so a listed project
 				// of that name is listed normally.
 				if (!hideDriverCatalog)
				{
					AddDatasets(args, "EvdeFen", true);
				}

				using (SetCursor<NamedItem> projects = BigQueryCommand.ListProjects(Routine, args).N())
				{
					while (projects.MoveNext())
					{
						AddDatasets(args, projects.Current.Id, false);
					}
				}
			}
        }
    }
}

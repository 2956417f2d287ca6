/*
 * Gives providers shared behaviour for turning parsed queries into readers and result sets, using
 * a DataSourceSession created on first use. Session control and metadata listing are left to
 * subclasses. A statement runs from ExecuteCommand, which picks a mode from the command kind,
 * through CreateSource or a FallbackReader, which choose a reader from execution-flag bits, into
 * CreateResultSet, which takes off an affected-row count, picks a schema and wraps the rows for
 * paging. Stored-procedure calls get their arguments from BuildProcedureArguments and
 * AddNamedArgument as a HeaderCollection. The methods share the connection field, the parent
 * provider, and per-instance caches for the session, script catalog, ignored-type list and schema
 * lock.
 */
using System;
using QueryEngine;

namespace QueryEngine
{
	internal abstract class CredentialManagerBase : BaseProvider, IStateSink
	{
		/// <summary>
		/// One static guard serves every instance; GetSchemaLock uses it unless its GetError
		/// reports a problem, in which case the instance builds its own guard.
		/// </summary>
		internal static ReaderWriterGuard SchemaFileLock = new ReaderWriterGuard(1, "GenerateSchemaFiles");
		/// <summary>
		/// Filled on the first GetScriptCatalog call and reused after that.
		/// </summary>
		private ScriptCatalog scriptCatalog = null;
	
		/// <summary>
		/// Gets or sets the parent provider.
		/// </summary>
		protected internal BaseProvider parent = null;

		/// <summary> Represents the current connection settings. </summary>
		protected internal IConnectionSettings settings;

		/// <summary> The connection used for accessing connection properties. </summary>
		protected internal DataConnection connection;

		/// <summary>
		/// Value of the default maximum length of a character column.
		/// </summary>
		protected internal int defaultLongVarcharSize;

		/// <summary> Specifies optional lock object for schema file generation </summary>
		internal ReaderWriterGuard schemaLock = null;

		/// <summary>
		/// Built once, on the first ResolveTableType call, from the "ignoretypes" property, so
		/// later changes to that property are not seen by this instance.
		/// </summary>
		private TypedList<string> ignoredTypes = null;
		/// <summary>
		/// Created on the first AcquireLockAndSync call; every executor, iterator and reader built
		/// here shares this one session.
		/// </summary>
		private DataSourceSession session = null;

		/// <summary>
		/// The connection and the long-varchar default are both taken from the settings. For the
		/// default, int.MaxValue is passed alongside the "defaultlongvarcharcolumnsize" key.
		/// </summary>
		protected internal CredentialManagerBase(IConnectionSettings settings, BaseProvider parent)
		{
			this.settings = settings;
			connection = settings.Ko();
			defaultLongVarcharSize = settings.Gj("defaultlongvarcharcolumnsize", int.MaxValue);
			this.parent = parent;
		}

		/// <summary>
		/// Session lifecycle members that each concrete provider must supply.
		/// </summary>
		public abstract bool HasValidSession();
	
		public abstract void SetEnabled(bool enabled);
	
		public abstract void Reconnect();
	
		public abstract void Disconnect();
	
		public abstract void Close();
	
		public abstract int GetSessionId();
    
		public abstract void SetTimeout(int value);

		public abstract void Reset();

		#region preliminary helper methods
	
		/// <summary>
		/// Metadata listings; the base class gives no implementation for them.
		/// </summary>
		public abstract TypeNameKey[] GetColumns();
	
		public abstract NamedDescriptor[] GetTables(string procedureName);

		public abstract CacheKey[] GetProcedures(string procedureName, string otherFilter, string otherFilter2, string[] tableTypes);

		public abstract ColumnMetadata[] GetIndexes(string catalogName, string schemaName, string tableName);

		public abstract IndexDefinition[] GetForeignKeys(string catalogName, string id, string name);

		public abstract FieldDefinition[] GetStatistics(string catalogName, string schemaName, string tableName, int level);

		public abstract ColumnSpec[] GetViews(string catalogName, string schemaName, string tableName);

		public abstract ModuleDescriptor[] GetFunctions(string parentArchiveName, string primaryTableName, string foreignTableName);

		public abstract ScanSettings[] GetTypes(string catalogName, string schemaName, string tableName);

		#endregion 
	
		#region infoset process protocol methods
	
		/// <summary>
		/// Execution protocol members that each concrete provider must supply.
		/// </summary>
		public abstract DbConnection2 CreateStatement(ConnectionHandle context, DataValueCollection args, int rowNumber);

		public abstract void BeginTransaction();

		public abstract void EnsureOpen();

		public abstract void Commit();
        #endregion

		/// <summary>
		/// Swaps the connection that all later calls read settings from; settings is not touched.
		/// An options object that is not a DataConnection throws InvalidCastException here.
		/// </summary>
		public virtual void SetContext(AdapterOptions options)
		{
			connection = (DataConnection) options;
		}

		/// <summary>
		/// May return null when the provider was built without a parent.
		/// </summary>
		public BaseProvider GetParent()
		{
			BaseProvider toReturn = parent;
			return toReturn;
		}

		/// <summary>
		/// The parent gets the first chance to prepare the handle. A QueryInfo over this connection
		/// is built when there is no parent or when the parent returns null.
		/// </summary>
		public virtual ConnectionHandle PrepareStatement(SessionContext context)
		{
			ConnectionHandle toReturn = null;
			if (parent != null)
			{
				toReturn = parent.Pj(context);
			}
			if (toReturn == null)
			{
				toReturn = new QueryInfo(connection, context);
			}
			return toReturn;
		}

		/// <summary>
		/// Without a parent no signature is available, and null is returned.
		/// </summary>
		public virtual FunctionSignature DescribeFunctions(ConnectionHandle statement)
		{
			FunctionSignature toReturn;
			if (parent != null)
			{
				toReturn = parent.PA(statement);
			}
			else
			{
				toReturn = null;
			}
			return toReturn;
		}

		/// <summary>
		/// Only CachingResultSet arguments with a row source are handled; anything else is ignored
		/// silently. The row source value is stored under "NextPageToken" in a fresh row, and that
		/// row becomes the current row of the result set. The cast throws if the result set is not
		/// a ColumnResultSet.
		/// </summary>
		public virtual void Receive(object args)
		{
			CachingResultSet parsedRow;
			ReaderBase passthroughInfo;
			ColumnSpec2 passthroughRow;
				
			if (!(args is CachingResultSet))
				return;
			
			parsedRow = (CachingResultSet) args;
			passthroughInfo = parsedRow.GetRowSource();
			if (passthroughInfo == null)
				return;
			passthroughRow = SchemaFactory.CreateReader();
			passthroughRow.HU("NextPageToken",passthroughInfo.Fs());								
			((ColumnResultSet) parsedRow.d()).SetCurrentRow(passthroughRow);			
		}
					
		/// <summary>
		/// The sink accepts values here without acting on them.
		/// </summary>
		public void Apply(ValueWrapper arg)
		{
		}

		/// <summary> 
		/// Refreshes, or synchronizes, the schema of a table or file with its source.
		/// </summary>
		/// <param name="objectName">
		/// The table or file to refresh or synchronize its associated schema for.
		/// </param>
		/// <returns>
		/// A list of rows.
		/// </returns>
		public TypedList<ColumnSpec2> RefreshSchema(string objectName, bool isRSD)
		{
			// The "@info" = "1" argument goes with the request built on the schema path.
			HeaderCollection args = new HeaderCollection();
            args.C("@info", "1");

			string table = BuildSchemaPath(objectName, isRSD);
			CommandRequest lod = CommandRequest.Create(table, args);
			DataSourceSession cOps = AcquireLockAndSync();
			ItemCollection fuw = new ItemCollection();
			
            // The request only runs when the session resolves its query id to a source location.
            // Otherwise the method returns whatever the collection holds without executing
            // anything.
            SourceLocation icStatus = cOps.ResolveFile((string) lod.GetQueryId()); 
	
			if (icStatus != null)
			{
				RequestContext2 table1 = cOps.Execute(lod, fuw);
				cOps.ApplySource(table1, icStatus);
			}
            TypedList<ColumnSpec2> toReturn = fuw.TakeItems();
			return toReturn;
		}

		/// <summary> Gets the connection settings object associated with the current connection.  </summary>
		public AdapterOptions GetContext()
		{
			AdapterOptions toReturn = connection;
			return toReturn;
		}		
		#region Internals
		public void ReleaseStatement(ConnectionHandle statement)
		{
			if (parent != null) 
			{
				parent.PV(statement);
			}
		}
		/// <summary>
		/// Made lazily and cached per instance. The fallback guard's name is the "FileLockLocation"
		/// property followed by "GenerateSchemaFiles", so instances with the same location share a
		/// name.
		/// </summary>
		protected internal ReaderWriterGuard GetSchemaLock()
		{						
			if(schemaLock == null)
			{
				if(SchemaFileLock.GetError() != null)
					schemaLock = new ReaderWriterGuard(1, connection.Hb("FileLockLocation") + "GenerateSchemaFiles");
				else
					schemaLock = SchemaFileLock;
			}
			return schemaLock;
		}
		/// <summary>
		/// An extension is added only when the name has no dot anywhere. For example, "Orders" with
		/// isRSD true gets ".rsd" after the connection base path, while "Orders.rsb" or
		/// "v1.x/Orders" is only combined. A null table throws NullReferenceException.
		/// </summary>
		protected internal string BuildSchemaPath(string table, bool isRSD)
		{
			if (table.IndexOf('.') < 0)
			{
				return CombinePath(connection.sm(), table) + (isRSD ? ".rsd" : ".rsb"); 
			}
			else
			{
				return CombinePath(connection.sm(), table); 
			}
		}
		/// <summary>
		/// Type 4 commands take the name from query.cU() or else query.cx(). Failing both, the raw
		/// text is parsed, and only a reference of three or more parts yields its column-name part.
		/// Other types read query.B(). The result is "" when nothing is found.
		/// </summary>
		protected internal static string GetDatabaseName(SqlText query, int command_type )
		{
			TokenReader parser = null;
			QueryField qualifiers;
			string database;
				
			if (command_type == 4)
			{
				if (query.cU() != null)
				{
					database = query.cU().O();
				}
				else if (query.cx() != null)
				{
					database = query.cx().M();
				}
				else
				{
					parser = new TokenReader(query.g());					
					qualifiers = ColumnRefHelper.q(parser);
					if (qualifiers.GetNameParts().Length >= 3)
						database = qualifiers.GetColumnName();	
					else
						database = "";
				}
			}
			else
			{
				if (query.B() != null)
				{
					database = query.B().M();
				}
				else
					database = "";
			}
			
			return database;
		}

		/// <summary>
		/// Transforms the given table type into its appropriate action
		/// </summary>
		/// <param name="tableType">the table type as given from a query</param>
		/// <returns>the action that should be taken on this table type per the connection properties</returns>
		protected internal string ResolveTableType(string tableType) 
		{
			string toReturn = tableType;
			if (ignoredTypes == null) 
			{
				ignoredTypes = new TypedList<string>();
				string ignore_types = connection.Hb("ignoretypes");
				if (ignore_types != null && !ignore_types.Equals(""))	
				{
					// Lower-casing the list once lets the compare below work against
					// tableType.ToLower() without regard to case.
					ignore_types = ignore_types.ToLower();
					try 
					{
						string[] ignore_types_arr = StringUtil.Ag(ignore_types, ',');
						for (int i = 0; i < ignore_types_arr.Length; i++) 
						{
							ignoredTypes.Add(ignore_types_arr[i]);
						}
					} 
					catch (Exception e) 
					{
                        // Any failure while splitting is rethrown as an InvalidConnectionProperty
                        // error that carries the raw property value.
                        throw ErrorFactory.u("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", e, 
							new object[] {ignore_types});
					}
				}
			}
			if (ignoredTypes.CountItems() > 0) 
			{
				if (ignoredTypes.Contains("*") || ignoredTypes.Contains(tableType.ToLower())) 
				{
					toReturn = null;
				}
			}
			return toReturn;
		}

		/// <summary>
		/// Retrieves the script catalog for this provider.
		/// </summary>
		protected internal ScriptCatalog GetScriptCatalog()
		{
			string dbkey;

			if (scriptCatalog == null)
			{
				if (connection.xw(SettingKey.UseDefaultScriptCatalog))
				{
					dbkey = "Gmail";
				}
				else
				{
					dbkey = connection.Hw();
					if (StringUtil.yv(dbkey))
					{
						dbkey = "Gmail";
					}
				}
				scriptCatalog = ScriptCatalog.ForProvider(dbkey);
			}
			return (scriptCatalog);
		}
		
		/// <summary>
		/// Retrieves the arguments of a stored procedure call.
		/// </summary>
		/// <param name="statement">The statement in context.</param>
		/// <param name="procedure_arguments">The arguments passed during execution, if any.</param>
		/// <param name="procedure_parameters">Parameters with which the statements should execute in their presence.</param>
		/// <returns>A collection containing the procedure arguments.</returns>
		protected internal HeaderCollection BuildProcedureArguments(SessionContext statement, DataValueCollection procedure_arguments, ParameterCollection procedure_parameters) 
		{			
			SqlText query = statement.GetSession();
			HeaderCollection ht = new HeaderCollection();
			if (statement.GetId() == 4 || query.q())
			{
				QueryField qual = null;
				// If the raw text cannot be parsed, the whole text becomes a one-part qualifier.
				// qual is then non-null, so the three-part constructor below is skipped.
				if (query.cU() != null || query.cx() != null)
				{
					qual = query.B().bs();
				}
				else
				{
					QueryField qualifiers = null;
					try 
					{
						qualifiers = ColumnRefHelper.q(new TokenReader(query.g()));
					}
					catch (Exception) 
					{
						qual = new QueryField(query.g());
					}
					if (qual == null) 
					{
						qual = new QueryField(qualifiers.GetSchemaName(), qualifiers.GetTableName(), qualifiers.GetColumnName());
					}
				}
				// Parameter metadata is fetched only when the caller gave none. On failure the
				// exception is handed to the connection's VU call and then rethrown wrapped with
				// its message.
				if (procedure_parameters == null) 
				{ // Step1: get procedure parameters
					try 
					{
						ScanSettings[] ird = connection.yz(qual.GetSchemaName(), qual.GetTableName(), qual.GetColumnName());
						procedure_parameters = new ParameterCollection (ird);
					} 
					catch (Exception ex) 
					{
						connection.VU(ex, 0);
						throw ErrorFactory.u("RSBContextBase", "Getting ProcedureParameters failed. Error:{0}", ex, 
							new object[] {StringUtil.vb(ex)});
					}
				}

				DataValueConverter catalogFormatter = connection.Ky();
				DataValueConverter procedureFormatter = connection.KT();

				// Step2: refinement...
				ItemSequence<DataValue> iter;
				if (statement.GetSession().B() != null)
				{
					// Name/value pairs: named entries are matched by name after StringUtil.mX with
					// '@'. Unnamed entries take the parameter at the same position. No error is
					// raised for a missing parameter, so the argument falls back to
					// AddNamedArgument's defaults.
					if (statement.GetSession().a() == CommandKind.UpdateProcedure)
					{
						ColumnList<ColumnBase> namespaceMaps = statement.GetSession().B().bF();
						for (int i = 0; i < namespaceMaps.C(); i++) 
						{
							ColumnBase namespaceMap = namespaceMaps.t(i);
							object value_r = ((ColumnRef) namespaceMap.bU()).g();
							string name = namespaceMap.h();
							if (name != null)
							{								
								name = StringUtil.mX(name, '@');
								
								ScanSettings parameter_r1 = FindParameter(procedure_parameters, name);
								AddNamedArgument(ht, name, value_r, parameter_r1, catalogFormatter, procedureFormatter);

							} 
							else 
							{
								ScanSettings parameter = procedure_parameters.GetAt(i);
								AddNamedArgument (ht, name, value_r, parameter,catalogFormatter, procedureFormatter);
							}
						}
					} 
					else if (statement.GetSession().a() == CommandKind.InsertProcedure)
					{
						ColumnList<ColumnRef> parameters = statement.GetSession().B().f();
						for (int i = 0; i < parameters.C(); i++)
						{
							ColumnRef parameter = parameters.t(i);
							object value = parameter.g();
							ScanSettings procedure_parameter;
							string name;
							if (parameter.J()) 
							{
								name = parameter.X();
								if (name != null)
									name = StringUtil.mX(name,'@');
								
								procedure_parameter = FindParameter(procedure_parameters, name); 
							}
							else 
							{
								value = parameter.be().i(null);
								procedure_parameter = procedure_parameters.GetAt(i);
							}

							if (procedure_parameter == null)
							{
								if (parameter.J())
								{
									throw ErrorFactory.q("RSBContextBase", "The parameter '{0}' does not exist.", 
										new object[] { parameter.X() });
								}
								else
								{
									throw ErrorFactory.q("RSBContextBase", "The parameter '{0}' does not exist.",
										new object[] { i });
								}
							}

							this.AddArgument(ht, value, procedure_parameter,catalogFormatter, procedureFormatter);
						}
					} 
					else 
					{
						// Any other command kind with a B() part cannot yield arguments.
						throw new SinkException("RSBContextBase", "Retrieving SP args is failed. Query: " + statement.GetSession().g());
					}
				} 
				else 
				{
					// Without a parsed call, arguments come from the execution values. A name such
					// as "ids#2" looks up parameter "ids" but keeps "ids#2" as its key, which
					// matches the keys AddNamedArgument makes when it expands arrays.
					if (procedure_arguments != null) 
					{
						iter = procedure_arguments.n ();
						try
						{
							while (iter.MoveNext()) 
							{
								DataValue arg = iter.get_Current ();
								string argName = arg.GetName();
								int sep = argName.IndexOf("#");
								ScanSettings parameter;
								if (sep > 0) 
								{
									parameter = FindParameter(procedure_parameters,arg.GetName().Substring(0, sep));
								} 
								else 
								{
									parameter = FindParameter(procedure_parameters,arg.GetName());
								}
								object value = arg.GetValue();
								AddNamedArgument(ht, argName, value, parameter,catalogFormatter,procedureFormatter);
							}
						}
						finally
						{
							// The sequence is disposed even when a lookup or format step throws.
							if (iter != null)
							{
								((IDisposable) iter).Dispose();
							}
						}
					}
				}
			}
			return ht;
		}				
		
		/// <summary>
		/// Executes a statement and returns the resulting data.
		/// </summary>
		/// <param name="statement">The statement handle.</param>
		/// <param name="context">The context object that defines the query.</param>
		/// <param name="procedure_arguments">The arguments built up from the parameters passed during a query execution, or null.</param>
		/// <param name="num_rows">The number of rows to retrieve.</param>
		/// <param name="query_handle">Opaque text handle for the query; may be null.</param>
		/// <param name="args">Additional arguments.</param>
		/// <returns>The result of the execution.</returns>
		protected virtual DbConnection2 ExecuteCommand(ConnectionHandle statement, SessionContext context, DataValueCollection procedure_arguments, 
			int num_rows, string query_handle, HeaderCollection args) 
		{											
			// Mode 0 is kept for type 4 statements and when query.q() holds. Otherwise Upsert and
			// BulkUpsert give 2, Update and Delete give 1, Insert gives 3, Ddl gives 4, and any
			// other kind stays 0.
			int mode = 0;
			int type = context.GetId();
			SqlText query = context.GetSession();
			if (type != 4 && !query.q())
			{
				if (query.a() == CommandKind.Upsert || query.a() == CommandKind.BulkUpsert)
					mode = 2;
				else if (query.a() == CommandKind.Update || query.a() == CommandKind.Delete)
					mode = 1;
				else if (query.a() == CommandKind.Insert)
					mode = 3;
				else if (query.a() == CommandKind.Ddl)
					mode = 4;
			}

			ReaderBase srset = null;
			DbConnection2 toReturn;
			try 
			{
				ColumnCollection2 dbms = connection.DD();

				SessionContext preprocessedStatement = ColumnBinder.f(context, dbms); 							
				// The wrapper factory type comes from the connection settings, and a new instance
				// is made on each call. Activator.CreateInstance needs a public parameterless
				// constructor.
				System.Type wrapper_type = (System.Type) connection.HD(SettingKey.StatementWrapperFactory) ;							
				StatementWrapperFactory qpw = wrapper_type == null ? null : (StatementWrapperFactory)System.Activator.CreateInstance(wrapper_type);
				if (qpw == null) 
				{
					srset = CreateSource(statement, preprocessedStatement, procedure_arguments, num_rows, mode, query_handle, args);
				} 
				else 
				{					
					SessionContext[] wrappers = qpw.i(connection, preprocessedStatement);

					// A FallbackReader is used only when the factory produced at least one wrapped
					// statement. A null or empty array runs the statement directly.
					if (wrappers != null && wrappers.Length > 0) 
					{
						srset = new FallbackReader(this, statement, wrappers, procedure_arguments, num_rows, mode, query_handle, args);
					} 
					else 
					{
						srset = CreateSource(statement, preprocessedStatement, procedure_arguments, num_rows, mode, query_handle, args);
					}

				}
				toReturn = CreateResultSet(context, num_rows, srset);
			} 
			catch (System.Exception) 
			{				
				// The reader built so far gets its Fo call before the exception is rethrown with
				// its original stack.
				if (srset != null) 
				{
					srset.Fo();
				}
				throw;
			}
			return toReturn;
		}

		/// <summary>
		/// Builds the result set for a query from the given reader.
		/// </summary>
		/// <param name="context">The statement to process.</param>
		/// <param name="batch_size">The requested batch size.</param>
		/// <param name="rset">The reader that delivers the data.</param>
		/// <returns>The result set.</returns>
		protected internal DbConnection2 CreateResultSet(SessionContext context, int batch_size, ReaderBase rset) 
		{
			SqlText query = context.GetSession();
			// When ColumnBinder.xi accepts the statement, a started BatchedResultSet is returned
			// and none of the steps below run.
			if (ColumnBinder.xi(context, connection))
			{
				BatchedResultSet qset = new BatchedResultSet(connection, rset, query);
				qset.Start();
				return qset;
			}

			QueryField qual = GetQualifier(query, context.GetId());
			int rows_modified = -1;
			if (qual == null)
			{
				qual = new QueryField("DUMMY");
			}

			TypedList<ColumnSpec2> catalog_log = null;
			StringGrid grid = null;
				
			// An ExtendedRowSource delivers a grid, and only when its Fm call allows it. Any other
			// reader delivers rows, which may hold the affected-row marker.
			if(rset is ExtendedRowSource)
			{
				if (rset.Fm())
				{
					grid = ((ExtendedRowSource) rset).FD();
				}
			}
			else
			{
				catalog_log = rset.FF();
			}

			System.Exception ex=rset.Fw();
			// After a reader error the rows are dropped. The count becomes 0 only for statements
			// with B() and one of co(), cT() or cg(); otherwise it stays at -1.
			if (ex!=null) {
				catalog_log=new TypedList<ColumnSpec2>();
				if (query.B()!=null && (query.co() != null || query.cT() != null || query.cg()!=null)) {
					rows_modified=0;
				}
			}
			ColumnResultSet schemaQueryset = GetLastResultInfo(query.B(),qual,context.GetLabel());
			// A last-result set replaces everything built so far, so the reader is closed before
			// that set is returned.
			if (schemaQueryset!=null)
			{
				rset.Fo();
				return schemaQueryset;
			}

			TypedList<ColumnSpec2> passthrough = rset.Fx();
			// The marker row is only in first position. For example, a first row with
			// "@affectedrows" = "3" sets the count to 3 and is removed, leaving just data rows. A
			// value that does not parse gives -1.
			if (catalog_log != null && catalog_log.CountItems() > 0)
			{
				string resultType = null;
				resultType = catalog_log.GetAt(0).eo("@affectedrows");
				if (!StringUtil.yv(resultType))
				{
					rows_modified = StringUtil.Qj(resultType, -1);
					catalog_log.RemoveAt(0);
				}
			}

			SynchronizedTable<string, ColumnCollection2> columnDescParams = null;
			bool bypassGenColListOption = connection.Gy(SettingKey.BypassGeneratedColumnList, false);
			ColumnMetadata[] tableSchemaNames;
			ColumnSource qualifier1;
			ColumnResolverBase lod;
			if (passthrough != null && passthrough.CountItems() > 0) 
			{
				// Table-less record set.
				tableSchemaNames = TableRefResolver.BuildColumns(connection, qual.GetColumnName(), passthrough);
				qualifier1 = TableRefResolver.BuildSchema(tableSchemaNames, qual, false, query.B());
				lod = new ColumnMapper(qualifier1.bF(), tableSchemaNames); // Important for column case.
			}
			else 
			{
				if (query.Z() != null)
				{
					columnDescParams = connection.Kj(query.B());
					if (query.Z().t() )
					{
						qualifier1 = ExpressionResolver.u(query, columnDescParams, null, false).Z();
					}
					else
					{
						qualifier1 = query.Z();
					}
				}
				else if (query.cN() != null)
				{
					// Delete-by-keys always bypasses the generated column list, whatever the
					// setting says.
					bypassGenColListOption = true;
					// To handle Delete By Keys
					columnDescParams = connection.Kj(query.B());
					TextBuilder deleteByKeys = new TextBuilder();
					// If catalog_log is null at this point, because the reader was an
					// ExtendedRowSource with no error, no keys are read.
					if (catalog_log != null && catalog_log.CountItems() > 0)
					{
						string deleteBy = catalog_log.GetAt(0).eo("DELETEBY");
						if (!StringUtil.yv(deleteBy))
						{
							string[] deleteByKeyList = StringUtil.FN(deleteBy, true, ',');
							for(int i=0 ; i< deleteByKeyList.Length ;i++)
							{
								string deleteByKey = deleteByKeyList[i];
								if(deleteByKeys.k() > 0)
									deleteByKeys.NV(", ");
								// Each key is bracketed with any "]" doubled. For example,
								// DELETEBY "Id,Ref" on table "Orders" gives "SELECT [Id], [Ref]
								// FROM [Orders]".
								deleteByKeys.NV("[").NV(deleteByKey.Replace("]", "]]")).NV("]");
							}
						}
					}
					string tableName = qual.GetColumnName();
					if(deleteByKeys.k() > 0)
					{
						qualifier1 = SqlText.g("SELECT " + deleteByKeys.ToString() + " FROM [" + tableName.Replace("]", "]]") + "]").Z();
					}
					else
					{
						// Without keys, the schema comes from the column description stored under
						// the lower-cased table name.
						qualifier1 = TableRefResolver.CreateSchemaFromTable(columnDescParams.GetItem(tableName.ToLower()), tableName, true, query.B()).Z();
					}
				}
				else 
				{
					// Statements with no schema source have their result recorded on the
					// connection first. They then get a set with no schema and no rows that
					// carries only the count.
					RecordResult(qual, catalog_log, rows_modified, context.GetLabel());
					qualifier1 = null;
					catalog_log = null;
					rset.Fo();
					ColumnResultSet r = new ObjectResultSet(connection, qualifier1, catalog_log);
					r.SetMaxRows(rows_modified);
					return r;
				}

				lod = new ColumnResolver(connection, qualifier1, columnDescParams, bypassGenColListOption);
			}

			ColumnResultSet toReturn;
			if(grid != null)
			{
				toReturn = new ReaderResultSet(connection, qualifier1, grid);
			}
			else
			{
				ObjectResultSet objectSet = new ObjectResultSet(connection, qualifier1, catalog_log);
				// BypassColumnCheck defaults to false and FixDecimals to true when the connection
				// has no value for them.
				bool bypass_column = connection.Gy(SettingKey.BypassColumnCheck, false);
				bool fix_decimals = connection.Gy(SettingKey.FixDecimals, true);
				objectSet.SetUnqualifiedNames(bypass_column);
				objectSet.SetUseSchemaQualifier(fix_decimals);
                objectSet.SetQualifyColumns(query.B() != null && query.B().bb());
				toReturn = objectSet;
            }
			
			toReturn.SetResolver(lod);
			toReturn.SetMaxRows(rows_modified);
			toReturn.C(connection.Hb("ignoretypeerrors"));
			toReturn.Bind(columnDescParams);
            int batchSize = -1;
			// Paging uses the BatchSize setting, 5 by default, only when
			// ColumnFlagHelper.TestFlagSixteen accepts the requested size. Otherwise -1 is passed.
			if (ColumnFlagHelper.TestFlagSixteen(batch_size))
			{
				batchSize = connection.GV(SettingKey.BatchSize, 5);
			}

			DbConnection2 resultSetBatchReader = new ResultSetBuilder(connection, toReturn).ApplyPaging(rset,batchSize).GetResultSet();
			resultSetBatchReader.HH(this);
			return resultSetBatchReader;
		}

		/// <summary>
		/// When ColumnBinder.xw accepts the node, a "LastResultInfo" query is run through the
		/// connection's diagnostics object. Its rows are reduced to one count, which is recorded
		/// and returned on an empty set. Otherwise null is returned, telling CreateResultSet to go
		/// on.
		/// </summary>
		private ObjectResultSet GetLastResultInfo(IQueryNode candidate, QueryField t, string language)
		{
			if (ColumnBinder.xw(candidate))
			{
				Diagnostics2 proxy = connection.Ks();
				QueryField dmlReturn = new QueryField("LastResultInfo");
				ConnectionHandle preppedStatement = null;
				DbConnection2 rs = null;
				int rows_modified = 0; // default - we don't return data rows... 
				try
				{
					preppedStatement = proxy.v(dmlReturn);
					BaseProvider engine = proxy.q(dmlReturn);
					rs = engine.yj(preppedStatement, null, 0);
				
					ColumnCollection2 rsdm = new ColumnCollection2(rs.HK());
					int isSuccess = rsdm.IndexOfColumn("Success", null);
					int numRows = rsdm.IndexOfColumn("AffectedRows", null);
				
					while (rs.HP())
					{
						object val = new object();
					
						// An integer AffectedRows value is summed; for example, rows holding 2 and
						// 3 give 5. If that column is missing, val stays a plain object, so a true
						// Success value counts the row as one instead.
						if (numRows >= 0)
						{
							val = rs.VD(numRows, 11);
						}
						if (val is int)
						{
							rows_modified += (int) val;
						} 
						else if (isSuccess >= 0)
						{
							object val2 = rs.VD(isSuccess, 3);
							if (val2 is bool)
							{
								if (((bool) val2)==true)
								{
									rows_modified++;
								}
							}
						}
					}
				} 
				finally
				{
					// Both handles are released in finally, so a failing read still frees them.
					if (rs != null)
					{
						rs.HH();
					}
					if (preppedStatement != null)
					{
						preppedStatement.KU();
					}
				}
				ObjectResultSet queuing_cache = new ObjectResultSet(connection, null, null);
				queuing_cache.SetMaxRows(rows_modified);
				RecordResult(t, null, rows_modified, language);
					
				return queuing_cache;
			}
			return null;
		}
			
		/// <summary>
		/// Never returns null. A type 4 statement with three or more name parts gives a one-part
		/// qualifier. Other statements with B() use its bs() qualifier. Every other case gives
		/// "DUMMY".
		/// </summary>
		private QueryField GetQualifier( SqlText query, int command_type)
		{
			TokenReader parser = null;
			QueryField qualifier;
			if (command_type == 4)
			{
				parser=new TokenReader(query.g());
				qualifier = ColumnRefHelper.q(parser);	
				if (qualifier.GetNameParts().Length >= 3)
				{
					return new QueryField(qualifier.GetColumnName());
				}
			}
			else
			{
				if (query.B() != null)
				{
					return query.B().bs();
				}
			}
			return new QueryField("DUMMY");
		}
			
		/// <summary>
		/// The qualifier, label, rows and count all go to the object from the connection's KG call.
		/// </summary>
		private void RecordResult(QueryField db_tableid, TypedList<ColumnSpec2> passthrough, int rows_modified, string language)
		{
			ExtraProperties cd = connection.KG();
			cd.B(db_tableid, language, passthrough, rows_modified);
		}
		#endregion
		
		// convenience functions for non-infoset execute calls...
		protected internal TypedList<ColumnSpec2> ExecuteDirect(ConnectionHandle statement, SessionContext context, DataValueCollection values, int type, object key, HeaderCollection replicatedArguments, 
			int maxRows, AccessMode fetching)
		{
			ItemCollection items = new ItemCollection();
			CommandRequest constraints = new CommandRequest(statement, context, values, type, key, maxRows, fetching, replicatedArguments);
			RequestContext2 catalog_b = AcquireLockAndSync().Execute(constraints, items);
			IResultSource result = CreateExecutor(catalog_b, key, replicatedArguments);
			RetryingExecutor store = new RetryingExecutor(connection, result);
			store.Start();
			TypedList<ParseErrorInfo> errors = store.GetErrors();
			if (errors.CountItems() > 0)
			{
				throw errors.GetAt(0);
			}
			TypedList<ColumnSpec2> rview = result.GetResults();
			return rview;
		}
		/// <summary>
		/// Only null is replaced by the connection's value; an empty string is returned as given.
		/// </summary>
		protected internal string GetCatalog(string catalog)
		{
			if (catalog == null)
			{
				catalog = connection.Hb();
			}
			return (catalog);
		}
		/// <summary>
		/// Like GetCatalog, only null is replaced, here by the connection's Hw value.
		/// </summary>
		protected internal string GetSchema(string schema)
		{
			if (schema == null)
			{
				schema = connection.Hw();
			}
			
			return (schema);
		}
		/// <summary>
		/// A trailing "/" and then a trailing "db.rsc" are taken off the base. For example, base
		/// "/conf/" and "Orders.rsd" give "/conf/Orders.rsd". A name that starts with "/" is
		/// appended straight to the base, so "/x.rsd" gives "/conf/x.rsd". When the base fails the
		/// StringUtil.yv test, a relative name is returned without a prefix. A null argument
		/// throws.
		/// </summary>
		protected internal static string CombinePath(string path, string archivename)
		{
			if (path.EndsWith("/"))
			{
				path = path.Substring(0, (path.Length) - 1);
			}
			if (path.EndsWith("db.rsc"))
			{
				path = path.Substring(0, (path.Length - "db.rsc".Length));
			}
			if (archivename.StartsWith("/"))
			{
				archivename = path + archivename;
			}
			else
			{
				if (!StringUtil.yv(path))
				{
					archivename = path + "/" + archivename;
				}
			}
			return (archivename);
		}
		
		/// <summary>
		/// Sets the value of a name in a list of alternating names and values.
		/// </summary>
		/// <param name="name_value_pairs"></param>
		/// <param name="name"></param>
		/// <param name="val"></param>
		protected internal static void SetPair(TypedList<string> name_value_pairs, string name, string val)
		{
			if (StringUtil.yv(name) || StringUtil.yv(val))
				return;
			if (name_value_pairs == null)
				name_value_pairs = new TypedList<string>();
			int index = IndexOfPair(name_value_pairs, name);			
			if (index > -1)
			{
				name_value_pairs.SetAt(index + 1, val);
			} 
			else 
			{
				name_value_pairs.Add(name);
				name_value_pairs.Add(val);
			}
		}
		
		/// <summary>
		/// Only even positions are checked, so a value never matches as a name. The result is an
		/// even index, or -1 when the name is absent.
		/// </summary>
		protected internal static int IndexOfPair(TypedList<string> pairs, string name)
		{
			int size = pairs.CountItems();
			for (int i = 0; i < size; i += 2)
			{								
				string pair_name = pairs.GetAt(i);					
				if (name.Equals(pair_name, StringComparison.OrdinalIgnoreCase))
				{
					return (i);
				}
			}
			return (-1);
		}
		/// <summary>
		/// Every executor built here runs against the same lazily created session.
		/// </summary>
		public virtual IResultSource CreateExecutor(RequestContext2 tables, object key, HeaderCollection args)
		{
			IResultSource toReturn = new StatementExecutor(AcquireLockAndSync(), tables, key, args);
			return toReturn;
		}
		/// <summary>
		/// Creates the iterating command for the given request.
		/// </summary>
		/// <param name="tables">Earlier constructed.</param>
		/// <param name="key"></param>
		/// <param name="context"></param>
		/// <param name="args"></param>
		/// <param name="notifier"></param>
		/// <returns></returns>
		internal virtual IResultSource CreateIterator(RequestContext2 tables, object key, SessionContext context, HeaderCollection args, 
							INotifier notifier)
		{
			IResultSource toReturn;
			if (connection.Gy(SettingKey.UseSimpleIterator, false))
			{
				toReturn = new SimpleIteratorCommand(AcquireLockAndSync(), tables, key, args, notifier);
			}
			else
			{
				toReturn = new PageIteratorCommand(AcquireLockAndSync(), tables, key, args, context, notifier);
			}
			return toReturn;
		}
		
		/// <summary>
		/// Create a fetching result set object for an underlying system.
		/// </summary>
		/// <param name="features">An integer-encoded list of features that the underlying sources must implement.</param>
		/// <param name="criteria">The set of circumstances for which the data source should yield access.</param>
		/// <returns>A reader over the data source.</returns>
		internal ReaderBase CreateReader(int features, CommandRequest criteria)
		{
			// With the Single bit set, the request runs with no item collection and a
			// PrefetchReader reads it. Otherwise a fresh collection is passed and a
			// SequentialReader is used.
			ReaderBase resultSet; 

			if ((features & ExecutionFlags.Single) > 0)
				{
					RequestContext2 context = AcquireLockAndSync().Execute(criteria,null);
					resultSet = new PrefetchReader(this, connection, context,criteria.GetAttributes(),criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior()); 
				} 
			else
			{			
				ItemCollection catalog_context = new ItemCollection();
				RequestContext2 context = AcquireLockAndSync().Execute(criteria, catalog_context);
				resultSet = new SequentialReader(this, connection, context, criteria.GetAttributes(), criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior());
			}
			return resultSet;
		}
		
		/// <summary>
		/// Creates an internal logical data source variable.
		/// </summary>
		/// <returns>An initialized and sized logical data source.</returns>
		internal ReaderBase CreateSource(ConnectionHandle statement, SessionContext context, DataValueCollection values, int maxRows, int mode, string query_handle, 
			HeaderCollection args)
		{
			bool socketCapable = statement.Kz();
			// The ExecutionFlags setting defaults to NoneMode and is resolved against this
			// connection and context into the integer bit mask tested below.
			ExecutionFlags capabilities = (ExecutionFlags) connection.R(SettingKey.ExecutionFlags, ExecutionFlags.NoneMode);
			CommandRequest criteria = new CommandRequest(statement, context, values, maxRows, query_handle, mode, AccessMode.Native, args);
			int features = capabilities.ResolveFlags(connection, context);

			if (socketCapable)
			{
				if ((features & ExecutionFlags.Ordered) > 0) 
				{
					// The dual reader pairs a reader from CreateReader with a PrefetchReader over
					// a second execution, so the request runs twice. The cast throws if
					// CreateReader returns a reader that is not a PageReaderBase.
					PageReaderBase focc = (PageReaderBase) CreateReader(ExecutionFlags.None, criteria);
					RequestContext2 dfc = AcquireLockAndSync().Execute(criteria, null);
					PageReaderBase os = new PrefetchReader(this, connection, dfc, criteria.GetAttributes(), criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior());
					return new DualPageReader(connection, focc, os);
				} 
				else 
				{
					ItemCollection infinity_ctx = new ItemCollection();
					RequestContext2 dfc = AcquireLockAndSync().Execute(criteria, infinity_ctx);
					return new SequentialReader(this, connection, dfc, criteria.GetAttributes(), criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior());
				}
			}
			else
			{
				if ((features & ExecutionFlags.Multi) > 0) 
				{
					ItemCollection tsc = new ItemCollection();
					RequestContext2 dfc = AcquireLockAndSync().Execute(criteria, tsc);
					return new BufferedReader(this, connection, dfc, criteria.GetAttributes(), criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior());
				} 
				else 
				{
					if ((features & ExecutionFlags.Ordered) > 0) 
					{
						PageReaderBase focc = (PageReaderBase) CreateReader(features, criteria);
						RequestContext2 dfc = AcquireLockAndSync().Execute(criteria, null);
						PageReaderBase os = new PrefetchReader(this, connection, dfc, criteria.GetAttributes(), criteria.GetStatement(), criteria.GetQuery(), criteria.GetQueryId(), criteria.GetBehavior());
						return new DualPageReader(connection, focc, os);
					} 
					else 
					{
						return CreateReader(features, criteria);
					}
				}
			}
		}
		
		/// <summary>
		/// Gets the data source session, creating it on first use.
		/// </summary>
		/// <returns></returns>
		internal DataSourceSession AcquireLockAndSync() 
		{
			if (session == null)
				session = new DataSourceSession(settings, this);
			
			return session;
		}
		
		/// <summary>
		/// Passing a null name makes AddNamedArgument use the parameter's own name as the key.
		/// </summary>
		private void AddArgument(HeaderCollection replicatedArguments, object value, ScanSettings arg, 
						DataValueConverter env, DataValueConverter procEnv) 
		{
			AddNamedArgument(replicatedArguments, null, value, arg, env, procEnv);
		}
			
		/// <summary>
		/// A null value adds nothing. Without parameter metadata, the type is 16 and the precision
		/// is 0. Strings of type 7, 8, 15 or 6 are converted with procEnv and formatted with env;
		/// if that fails the exception is swallowed and the key is stored with a null value. Other
		/// strings pass through unchanged.
		/// </summary>
		private void AddNamedArgument(HeaderCollection replicatedArguments, string name, object value, 
						ScanSettings arg, DataValueConverter env, 
						DataValueConverter procEnv)
		{
			if (value == null)
			{
				return;
			}
			string v = null;
			int type = 16;
			string name_r = name;
			
			int precision = 0;
			if (arg != null)
			{
				type = arg.GetHeight();
				precision = arg.GetOffset();			
			    
				if (name == null)
				{
					name_r = arg.GetUnit();
				}
			}
				
			if (value is string)
			{
				if (7 == type || 8 == type ||
					15 == type || 6 == type)
				{
					try
					{
						object date = procEnv.ConvertValue((string) value, type, precision);
						v = env.FormatValue(date);
					}
					catch (System.Exception)
					{
					}
				}
				else
				{
					v = (string) value;
				}
				replicatedArguments.C(name_r, v);
			} 
			else if (value is ColumnSpec2)
			{
				// Array values become one key per element, numbered from 1. For example, name
				// "ids" with three elements gives "ids#1", "ids#2" and "ids#3".
				ColumnSpec2 arrayOfOargs = (ColumnSpec2) value;
				int size = arrayOfOargs.em("array_value");
				for (int i = 0; i < size; i++) 
				{
					replicatedArguments.C(name_r + "#" + (i + 1), 
						arrayOfOargs.HN("array_value", i));
				}
			} 
			else if (value is IByteStream)
			{
				// Byte streams are stored as they are, without formatting.
				replicatedArguments.C(name_r, value); // binary block...
			} 
			else
			{
				v = env.FormatValue(value);
				replicatedArguments.C(name_r, v);
			}
		}
		
		/// <summary>
		/// Returns null when no parameter has that name; each caller decides whether that is an
		/// error.
		/// </summary>
		private ScanSettings FindParameter(ParameterCollection procedure_arguments, string name) 
		{			
			int posit = procedure_arguments.IndexOfName(name);
			ScanSettings toReturn = posit > -1 ? ((ColumnCollection<ScanSettings>) procedure_arguments).GetItem(posit) : null; 
			return toReturn;
		}
	}
	/// <summary>
	/// Holds a name, a conversion state, a column item and a name list. The fields are public and
	/// the accessors only read and write them. Name starts as "", State as IFXR_NO_CONVERSION, and
	/// Item and Names as null.
	/// </summary>
	internal class RecordHeader : IRecordHeader
	{
		public string Name = "";
        public ColumnBinder.RuntimeState State = ColumnBinder.RuntimeState.IFXR_NO_CONVERSION;
        public ColumnMetadata Item = null;
        public TypedList<string> Names = null;
		
		/// <summary>Getter for property Name.</summary>
		/// <return>Value of property Name.</return>
		public string GetName()
		{
			return this.Name;
		}
		
		/// <summary>Setter for property Name.</summary>
		public void SetName(string name)
		{
			this.Name = name;
		}
		
		/// <summary>Getter for property State.</summary>
		/// <return>Value of property State.</return>
		public ColumnBinder.RuntimeState GetState()
		{
			return this.State;
		}
		
		/// <summary>Setter for property State.</summary>
		public void SetState(ColumnBinder.RuntimeState state)
		{
			this.State = state;
		}
		
		/// <summary>Getter for property Item.</summary>
		/// <return>Value of property Item.</return>
		public ColumnMetadata GetItem()
		{
			return this.Item;
		}
		
		/// <summary>Setter for property Item.</summary>
		public void SetItem(ColumnMetadata item)
		{
			this.Item = item;
		}
		
		/// <summary>Getter for property Names.</summary>
		/// <return>Value of property Names.</return>
		public TypedList<string> GetNames()
		{
			return this.Names;
		}
		
		/// <summary>Setter for property Names.</summary>
		public void SetNames(TypedList<string> names)
		{
			this.Names = names;
		}
	}
}

/*
 * Runs a stored procedure call. The procedure's parameter list is loaded lazily and once, the
 * caller's values are matched and renamed to procedure parameters, and execution then goes either
 * to the provider or, for a fixed set of procedure names, to a script run through a
 * DataSourceSession. LoadProcedure fills ProcedureCommand, BoundParameters and ParameterList
 * together. When both lists are built from the call's columns, BoundParameters and ParameterList
 * run in parallel, with index i of one belonging to index i of the other. ValidateProcedureExists
 * runs at most once per instance and is called before loading.
 */
using System;
using System.IO;


namespace QueryEngine
{
	internal class ProcedureStatement : StatementBase
	{
		/// <summary>
		/// Every parameter the catalog reports for the procedure, in catalog order.
		/// </summary>
		protected internal ParameterCollection ProcedureCommand;
		/// <summary>
		/// When built from the call's columns, entry i pairs with ParameterList entry i.
		/// </summary>
		protected internal ParameterCollection BoundParameters;
		protected internal TypedList<ColumnRef> ParameterList;
		/// <summary>
		/// Set in a finally block, so the existence check is not repeated even after it has thrown.
		/// </summary>
		private bool validated;
		/// <summary>
		/// -1 means not yet computed; 0 selects the script path and 1 the provider path.
		/// </summary>
		private int executionMode = -1;

		public ProcedureStatement()
		{
			validated = false;
		}

		/// <summary>
		/// All three getters load on first use, so callers need not call LoadProcedure first.
		/// </summary>
		public ParameterCollection GetProcedureCommand()
		{
			if (ProcedureCommand == null)
			{
				LoadProcedure();
			}
			return ProcedureCommand;
		}

		public ParameterCollection GetBoundParameters()
		{
			if (BoundParameters == null)
			{
				LoadProcedure();
			}
			return BoundParameters;
		}

		public TypedList<ColumnRef> GetParameterList()
		{
			if (ParameterList == null)
			{
				LoadProcedure();
			}
			return ParameterList;
		}

		/// <summary>
		/// Parameters are bound before the mode check, so both paths see the renamed values. Q is
		/// reused when Q and epp are both set; otherwise a new one is built from a SessionContext
		/// and kept in Q for the next run.
		/// </summary>
		protected internal override DbConnection2 ExecuteProcedure()
		{
			BindParameters();
			if (0 == GetExecutionMode())
			{
				return ExecuteScriptProcedure();
			}
			BaseProvider provider = v();
			DbConnection2 connection;
			if (Q != null && epp != null)
			{
				connection = provider.yj(Q, epo, base.R());
			}
			else
			{
				SessionContext context = new SessionContext(base.F, E(), null, null);
				Q = Gb(provider, context);
				if (Q is QueryInfo)
				{
					((QueryInfo)Q).SetBinding(this);
				}
				connection = provider.yj(Q, epo, base.R());
			}
			// A null connection is reported as a missing procedure.
			if (connection == null)
			{
				throw ErrorFactory.q("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[1]
				{
					base.F.g()
				});
			}
			return connection;
		}

		/// <summary>
		/// The base checks run first; the call is then rejected when either of the two j checks
		/// fails, with the EXECUTE message or the read-only message.
		/// </summary>
		protected internal override void CheckPermissions()
		{
			base.CheckPermissions();
			if (D && !j.xb(CacheOperationFlags.ExecuteFlag))
			{
				throw ErrorFactory.q("SpStatement", "The provider does not allow the \"{0}\" operation.", new object[1] { "EXECUTE" });
			}
			if (j.Vz("readonly", false) && !j.sO())
			{
				throw ErrorFactory.q("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
		}

		protected internal override void BindParameterNames()
		{
			this.ValidateProcedureExists();
			IQueryNode statement = base.F.B();
			if (statement is SqlParameterExpression)
			{
				ParameterCollection parameters = this.GetBoundParameters();
				TypedList<ColumnRef> references = this.GetParameterList();
				ColumnList<ColumnRef> columns = base.F.B().f();
				for (int i = 0; i < columns.C(); i++)
				{
					ColumnRef column = columns.t(i);
					int index = references.IndexOf(column);
					if (index > -1)
					{
						string name = parameters.GetColumn(index);
						if (name.StartsWith("@"))
						{
							columns.J(i, column.u(name));
						}
						else
						{
							columns.J(i, column.u("@" + name));
						}
					}
				}
			}
		}

		/// <summary>
		/// Script procedures report 0 affected rows.
		/// </summary>
		public override int GetAffectedRowCount()
		{
			if (0 == GetExecutionMode())
			{
				return 0;
			}
			return base.GetAffectedRowCount();
		}

		/// <summary>
		/// Checks only when j.Vz returns true for ValidateStoredProcedureParameters and no
		/// parameters are loaded yet. Any exception from the lookup is dropped, so a failing lookup
		/// reports the procedure as missing.
		/// </summary>
		protected internal void ValidateProcedureExists()
		{
			if (!validated)
			{
				try
				{
					if (j.Vz("ValidateStoredProcedureParameters", false) && (ProcedureCommand == null || ProcedureCommand.Count() <= 0))
					{
						QueryField procedure = ResolveProcedureIdentifier();
						ProcedureCollection procedures = null;
						try
						{
							procedures = j.h(procedure.GetSchemaName(), procedure.GetTableName(), procedure.GetColumnName(), true);
						}
						catch (Exception)
						{
						}
						if (procedures == null || procedures.Count() == 0)
						{
							throw ErrorFactory.q("ExecuteException", "The procedure '{0}' does not exist.", new object[1]
							{
								procedure.GetColumnName()
							});
						}
					}
				}
				finally
				{
					validated = true;
				}
			}
		}

		/// <summary>
		/// When F.cU() is null the name text is parsed, and if parsing throws, the whole text
		/// becomes a single QueryField. Either way the result is rebuilt from its schema, table and
		/// column parts.
		/// </summary>
		protected internal virtual QueryField ResolveProcedureIdentifier()
		{
			if (base.F.cU() != null)
			{
				return base.F.B().GetPrimaryField();
			}
			QueryField parsed;
			try
			{
				parsed = ColumnRefHelper.q(new TokenReader(base.F.g()));
			}
			catch (Exception)
			{
				parsed = new QueryField(base.F.g());
			}
			return new QueryField(parsed.GetSchemaName(), parsed.GetTableName(), parsed.GetColumnName());
		}

		/// <summary>
		/// For each caller value, a null entry throws with its index. A name starting with "?" is
		/// looked up by FindInputParameter, other names through ParameterList, and a match renames
		/// the value to the parameter's unit name. With validation on, the final name must also
		/// exist among the procedure's parameters. Nothing happens at all when epo is null.
		/// </summary>
		protected internal virtual void BindParameters()
		{
			IQueryNode statement = base.F.B();
			bool validate = j.Vz("ValidateStoredProcedureParameters", false);
			if (epo != null)
			{
				for (int i = 0; i < epo.C(); i++)
				{
					DataValue value = epo.t(i);
					if (value == null)
					{
						throw ErrorFactory.q("ExecuteException", "Unable to bind the parameter: {0}.", new object[1] { i });
					}
					string text = value.GetName();
					ScanSettings parameter;
					if (text != null && text.StartsWith("?"))
					{
						parameter = FindInputParameter(text, 1);
					}
					else if (statement != null)
					{
						parameter = FindBoundParameter(text, 0);
					}
					else
					{
						parameter = null;
					}
					if (parameter != null)
					{
						value.SetName(parameter.GetUnit());
					}
					if (!validate)
					{
						continue;
					}
					text = value.GetName();
					if (text != null)
					{
						// Everything from "#" onward is dropped before the check. Example:
						// "@qty#2" is checked as "@qty", with c set to 1 because it starts with
						// "@".
						int num = text.IndexOf("#");
						if (num > -1)
						{
							text = text.Substring(0, num);
						}
						int num2 = 0;
						if (text.StartsWith("@"))
						{
							num2 = 1;
						}
						if (FindProcedureParameter(text, num2) == null)
						{
							throw ErrorFactory.q("ExecuteException", "The parameter '{0}' does not exist.", new object[1] { text });
						}
					}
				}
				// k runs only after every value has passed the loop.
				if (base.F.B() != null)
				{
					k(base.F, epo, j.KA());
				}
			}
		}

		protected internal ScanSettings FindProcedureParameter(string b, int c)
		{
			ParameterCollection parameters = GetProcedureCommand();
			for (int i = 0; i < parameters.Count(); i++)
			{
				ScanSettings parameter = ((ColumnCollection<ScanSettings>)parameters).GetItem(i);
				if (StringUtil.u(parameter.GetUnit(), 0, b, c))
				{
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the ParameterList entry matching b and returns the BoundParameters entry at the
		/// same index, which relies on LoadProcedure filling both lists together; an index past the
		/// end of BoundParameters is skipped.
		/// </summary>
		protected internal ScanSettings FindBoundParameter(string b, int c)
		{
			TypedList<ColumnRef> references = GetParameterList();
			for (int i = 0; i < references.CountItems(); i++)
			{
				ColumnRef reference = references.GetAt(i);
				if (!StringUtil.u(reference.X(), 1, b, c))
				{
					continue;
				}
				ParameterCollection parameters = GetBoundParameters();
				if (i >= parameters.Count())
				{
					continue;
				}
				return ((ColumnCollection<ScanSettings>)parameters).GetItem(i);
			}
			return null;
		}

		protected internal ScanSettings FindInputParameter(string b, int c)
		{
			ParameterCollection parameters = GetBoundParameters();
			for (int i = 0; i < parameters.Count(); i++)
			{
				ScanSettings parameter = ((ColumnCollection<ScanSettings>)parameters).GetItem(i);
				if (StringUtil.u(parameter.GetUnit(), 0, b, c))
				{
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Computed once: 1 by default, and 0 when the procedure name matches one of
		/// ScriptProcedureNames under Qn.
		/// </summary>
		private int GetExecutionMode()
		{
			if (-1 == executionMode)
			{
				executionMode = 1;
				QueryField procedure = ResolveProcedureIdentifier();
				if (procedure != null)
				{
					string[] names = ScriptProcedureNames;
					foreach (string b in names)
					{
						if (StringUtil.Qn(b, procedure.GetColumnName()))
						{
							executionMode = 0;
							break;
						}
					}
				}
			}
			return executionMode;
		}

		/// <summary>
		/// Looks up the procedure name with ".rsb" appended and throws if nothing is found. Each
		/// caller value becomes an argument keyed by its lowercased name, with ToText as the value;
		/// the returned result set is built from no columns and no batches.
		/// </summary>
		private DbConnection2 ExecuteScriptProcedure()
		{
			QueryField procedure = ResolveProcedureIdentifier();
			DataSourceSession session = new DataSourceSession(j, null);
			SourceLocation location = session.ResolveLocation(procedure.GetColumnName() + ".rsb", DataSourceSession.ProviderFlag);
			if (location == null)
			{
				throw ErrorFactory.q("ExecuteException", "The procedure '{0}' does not exist.", new object[1] { procedure.GetColumnName() });
			}
			HeaderCollection arguments = new HeaderCollection();
			if (epo != null)
			{
				int num = epo.C();
				for (int i = 0; i < num; i++)
				{
					DataValue value = epo.t(i);
					arguments.C(value.GetName().ToLower(), value.ToText());
				}
			}
			ItemCollection items = new ItemCollection();
			RequestContext2 request = session.Execute(CommandRequest.Create(procedure.GetColumnName(), arguments), items);
			session.ApplySource(request, location);
			return new ResultSetBuilder(j, null).ApplyFilter(new ColumnMetadata[0], new ValueList<CellBatch>()).GetResultSet();
		}

		/// <summary>
		/// Loads the catalog parameters once and wraps any failure in SinkException. For a non-Call
		/// command that has a statement, parameters are bound from the statement's columns;
		/// otherwise BoundParameters is the full list and ParameterList is empty.
		/// </summary>
		protected internal virtual void LoadProcedure()
		{
			this.ValidateProcedureExists();
			if (ProcedureCommand == null)
			{
				QueryField procedure = ResolveProcedureIdentifier();
				try
				{
					string schemaName = procedure.GetSchemaName();
					string catalogName = procedure.GetTableName();
					string text = procedure.GetColumnName();
					ProcedureCommand = j.B(schemaName, catalogName, text);
				}
				catch (Exception exception)
				{
					throw new SinkException("StoredProcedureStatement", ExceptionFormatter.R(exception), exception);
				}
				if (base.F != null && base.F.B() != null && base.F.a() != CommandKind.Call)
				{
					int num = ProcedureCommand.Count();
					ColumnList<ColumnRef> columns = base.F.B().f();
					BoundParameters = new ParameterCollection();
					ParameterList = new TypedList<ColumnRef>(num);
					bool flag = false;
					// Binding is positional when there are no columns or when S() is true for any
					// column; otherwise each column is bound by name.
					if (columns.Count == 0)
					{
						flag = true;
					}
					else
					{
						for (int i = 0; i < columns.Count; i++)
						{
							ColumnRef column = columns.t(i);
							if (column.S())
							{
								flag = true;
								break;
							}
						}
					}
					if (flag)
					{
						// Walks the procedure's parameters by position; only widths 1, 2 and 4 are
						// bound, and other widths leave no entry in either list.
						for (int i = 0; i < num; i++)
						{
							if (i < columns.C())
							{
								ColumnRef column = columns.t(i);
								if (column != null && column.J())
								{
									ScanSettings parameter = ((ColumnCollection<ScanSettings>)ProcedureCommand).GetItem(i);
									switch (parameter.GetWidth())
									{
									case 1:
									case 2:
									case 4:
										BoundParameters.Append(parameter);
										ParameterList.Add(column);
										break;
									}
								}
							}
							else
							{
								// There are more procedure parameters than columns here, and a
								// visible parameter with no "default" value throws. Example: a
								// three-parameter procedure called with two values fails if the
								// third has no default.
								ScanSettings parameter2 = ((ColumnCollection<ScanSettings>)ProcedureCommand).GetItem(i);
								if (parameter2.IsVisible() && parameter2.LookupValue("default") == null)
								{
									throw ErrorFactory.q("ExecuteException", "The number of parameters specified does not match the number of required parameters to execute this procedure.", new object[0]);
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < columns.Count; i++)
						{
							ColumnRef column = columns.t(i);
							if (column != null && column.J())
							{
								// By-name binding: a column name that matches no procedure
								// parameter throws, and the same width filter applies.
								ScanSettings parameter3 = FindProcedureParameter(column.X(), 1);
								if (parameter3 == null)
								{
									throw ErrorFactory.q("ExecuteException", "Unable to bind the parameter: {0}.", new object[1] { column.X() });
								}
								switch (parameter3.GetWidth())
								{
								case 1:
								case 2:
								case 4:
									BoundParameters.Append(parameter3);
									ParameterList.Add(column);
									break;
								}
							}
						}
					}
				}
				else
				{
					BoundParameters = ProcedureCommand;
					ParameterList = new TypedList<ColumnRef>();
				}
			}
		}

		private static string[] ScriptProcedureNames = new string[] { "sys_installtriallicense", "sys_activatelicense" };
	}
}

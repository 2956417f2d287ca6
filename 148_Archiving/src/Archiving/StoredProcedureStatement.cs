using System;

namespace Archiving
{
	/// <summary>
	/// Executes one stored procedure call. The procedure name, its kind and the parameter metadata
	/// are resolved lazily and cached on the instance, so later calls reuse the first result.
	/// </summary>
	internal class StoredProcedureStatement : CacheStatementBase
	{
		protected internal ParameterCollection2 ProcedureParameters; // Procedure columns
		protected internal ParameterCollection2 InputParameters; // Procedure input parameters
		protected internal ParameterCollection2 BoundParameters; // Metadata of the bound parameters
		protected internal ItemList2<ParameterExpression> BoundValues; // param info corresponding with procedure param list.
		private ObjectName procedureName;
		private bool procedureValidated;

		protected internal bool hasWildcardColumn;

		/// <summary>
		/// Procedure kind where -1 means not determined yet.
		/// </summary>
		private int procedureKind = -1;

		public StoredProcedureStatement()
		{
			procedureValidated = false;
		}

		/// <summary>
		/// Gets all metadata table for the procedure columns
		/// </summary>
		/// <returns></returns>
		public ParameterCollection2 GetProcedureParameters()
		{
			// Building fills all four collections together, so a null here means none of them has
			// been built yet.
			if (null == ProcedureParameters)
				BuildParameters();
			return ProcedureParameters;
		}

		/// <summary>
		/// Gets all metadata table for the procedure query parameters
		/// </summary>
		/// <returns></returns>
		public ParameterCollection2 GetInputParameters()
		{
			if (null == InputParameters)
				BuildParameters();
			return InputParameters;
		}

		/// <summary>
		/// Gets the metadata of the bound parameters
		/// </summary>
		/// <returns></returns>
		public ParameterCollection2 GetBoundParameters()
		{
			if (null == BoundParameters)
				BuildParameters();
			return BoundParameters;
		}

		/// <summary>
		/// Gets SQL Parameter Metadata corresponding with the procedure parameter list.
		/// </summary>
		/// <returns></returns>
		public ItemList2<ParameterExpression> GetBoundValues()
		{
			if (null == BoundValues)
				BuildParameters();
			return BoundValues;
		}

		public override CacheReader Build()
		{
			// Arguments are bound before execution so that each command parameter carries the
			// procedure's own parameter name.
			BindArguments();

			CacheReader rd;
			// Licensing procedures never reach the data source. They run through the static
			// metadata script, and their result is always empty.
			if (0 == GetSystemProcedureKind())
			{
				rd = ExecuteInteropProcedure(); // use interop to get results
			}
			else
			{
				ConnectionCore c = j();
				// The execution instance is created only once. Later builds reuse it and only
				// refresh its stored values below.
				if (null == m || null == C)
				{
					PlanOwner plan = new PlanOwner(bxy, M(), null, null);
					m = hz(c, plan);

					// Directly get the metadata once the instance is created.
					if (m is IProcedureAware)
					{
						((IProcedureAware)m).e(this);
					}
				}

				KeyedStore<string, object> pr = m.kk().L();
				// Makes sure the value store exists before the procedure name and metadata are
				// written into it.
				m.kk().w(null == pr ? new KeyedStore<string, object>() : pr);

				m.kk().L().e("SpName", GetProcedureName());
				m.kk().L().e("DataMetadata", I());
				rd = c.dQ(m, bxu, A());

				// A null reader is treated as an unknown procedure rather than as an empty result.
				if (null == rd)
					throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The \"{0}\" Stored Procedure is not found.", bxy.GetSourceText());
			}
			// Determine if cache should be reset (update/create schema proc)
			if (IsCacheResetProcedure())
			{
				// Attempt to reset the cache
				try
				{
					qu();
				}
				catch (Exception e)
				{
					u.@do(3, LogEntry.MetaCache, "Resetting cache in CREATE SCHEMA procedure is failed. Error: " + StringUtil.GetExceptionMessage(e), new object[0]);
				}
			}

			return rd;
		} // Execute

		/// <summary>
		/// Validates the statement
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			if (l && !u.Ni(OperationFlags.Bit5))
				throw H("SpStatement", "EXECUTE");
		}

		/// <summary>
		/// Prepares the procedure call
		/// </summary>
		public override void Prepare()
		{
			// In passthrough mode the statement text is sent as written, with no conversion or
			// validation.
			if (IsQueryPassthrough())
				return; // do not do anything if you are in query passthrough

			IPositionalParameters sqlQry = null;

			// Both conversions are off by default. When a conversion happens, the parameter
			// metadata is fetched before the statement is replaced.
			if (u.iQ(ContextKey.ConvertExecuteSqlToCall, false) && bxy.GetKind() == StatementKind.ExecuteSql)
			{
				// sp_executesql (parameterized)
				// Convert this to call procedure_name(a,b,1)
				sqlQry = CreateCallFromArguments(u.nn(), GetProcedureName(), GetProcedureParameters(), bxu);
			}
			else if (u.iQ(ContextKey.ConvertExecToCall, false) &&
							bxy.GetKind() == StatementKind.Exec)
			{
				// EXEC (non-parameterized)
				// Convert this to call procedure_name(a,b,1)
				sqlQry = CreateCallFromExec(u.nn(), GetProcedureName(), GetProcedureParameters(), bxy.AsTruncate());
			}

			if (sqlQry != null)
			{
				// use the converted query instead of the original exec string
				bxy = new SqlStatement(bxy.GetSourceText(), (SqlStatement2)sqlQry, StatementKind.Call);

				// An execution instance created earlier still holds the old command, so it must be
				// updated to the CALL.
				if (m != null)
				{
					// If instance is already created, update the execution command.
					m.kk().L(bxy);
				}
			}

			/* Then validate the procedure */
			ValidateProcedureExists();

			/* convert @param to :param */
			SqlStatement2 statement = bxy.GetNode();
			if (statement is IPositionalParameters)
			{
				ParameterCollection2 boundParameters = GetBoundParameters();
				ItemList2<ParameterExpression> boundValues = GetBoundValues();
				BufferList<ParameterExpression> parameters = bxy.GetNode().U();
				// Each placeholder that matched a procedure parameter is renamed to that
				// parameter's name with a single leading "@". For example, "id" and "@id" both
				// become "@id". Unmatched placeholders keep their names.
				for (int i = 0; i < parameters.L(); ++i)
				{
					ParameterExpression parameter = parameters.w(i);
					int idx = boundValues.IndexOf(parameter);
					if (0 <= idx)
					{
						string d = boundParameters.GetParameterName(idx);
						if (d.StartsWith("@"))
							parameters.M(i, parameter.A(d));
						else
							parameters.M(i, parameter.A("@" + d));
					}
				}
			}

		} // ExecuteExec

		public override int GetAffectedRows()
		{
			if (0 == GetSystemProcedureKind())
			{
				// Interop procedures always report 0 rows because their result set is always
				// empty.
				return 0; // Always return 0 for interop procedures
			}
			else
			{
				return base.GetAffectedRows();
			}
		}

		/// <summary>
		/// Validates that the procedure exists
		/// </summary>
		protected internal void ValidateProcedureExists()
		{
			// Validation runs at most once. The finally block below marks it done even when it
			// returns early or throws, so a failed check is not repeated on a later call.
			if (procedureValidated)
			{
				return;
			}

			try
			{
				if (IsQueryPassthrough())
				{
					return; // do not do anything if you are in query passthrough
				}

				// The context setting wins. The connection option
				// "ValidateStoredProcedureParameters" is only the fallback, and it defaults to
				// off.
				if (u.iQ(ContextKey.ValidateProcedureParameters, u.il("ValidateStoredProcedureParameters", false)))
				{
					// makes sure that the name of the procedure exists
					if (!(null != ProcedureParameters && ProcedureParameters.G() > 0))
					{
						ObjectName ft = GetProcedureName();
						bool exists = false;

						try
						{
							// use the metadata to obtain the procedure if it exists
							if (MetadataHelpers.IsOAuthMethod(ft.H()) &&
									new MetadataStore(u, null).X(ft.H() + ".rsb") != null)
							{
								exists = true;
							}
							else
							{
								// use the option to obtain procedures
								ProcedureCollection optionsTable = u.U(ft.V(),
																		ft.n(),
																		ft.H(),
																		true); // get all options

								exists = optionsTable != null && 0 < ((IndexedList<ProcedureInfo>)optionsTable).G();
							}
						}
						catch
						{ }
						if (!exists)
						{
							throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The procedure '{0}' does not exist.", ft.H());
						}
					}
				}
			}
			finally
			{
				procedureValidated = true;
			}
		}

		protected internal virtual ObjectName GetProcedureName()
		{
			ObjectName fn;
			if (null != procedureName)
			{
				return procedureName;
			}

			// try preconverted from the executable statement
			if (bxy.AsInsert() != null)
			{
				fn = bxy.GetNode().NN();
			}
			else
			{
				// get from static by name (consistent with create procedures)
				string statementText = bxy.GetSourceText();
				try
				{
					if (u.Bz(ContextKey.UseCallNameParser))
					{
						ItemList2<string> nameParts = CallParser.I(new SqlTokenizer(statementText));
						fn = CallParser.n(nameParts);
					}
					else
					{
						ObjectName parsedName = CallParser.L(new SqlTokenizer(statementText));
						fn = ObjectName.O(parsedName.V(), parsedName.n(), parsedName.H()).QT();
					}
				}
				catch
				{
					// If parsing fails, the whole source text is treated as the object name.
					fn = ObjectName.U(statementText).QT();
				}
			}

			// The name is cached, so later changes to the statement do not change the resolved
			// name.
			return procedureName = fn;
		}

		/// <summary>
		/// Obtains metadata of the parameters
		/// </summary>
		protected internal virtual void BindArguments() // Obtain Procedure Parameter Values
		{
			// Don't parse stored query parameters in querypassthrough mode
			if (IsQueryPassthrough())
			{
				return;
			}

			SqlStatement2 underline = bxy.GetNode();

			if (null != bxu)
			{
				bool isvalidate = u.il("ValidateStoredProcedureParameters", false);

				for (int i = 0; i < bxu.L(); i++)
				{
					CommandParameter param = bxu.w(i);

					if (null == param)
					{
						throw ErrorFactory3.I(ErrorCode.InvalidQuery, "Unable to bind the parameter: {0}.", i);
					}

					string name = param.e();

					ParameterInfo2 metadata;
					// Names starting with "?" are matched against the bound parameters, ignoring
					// the first character.
					if (null != name && name.StartsWith("?"))
					{
						metadata = FindInputParameter(name, 1);
					}
					else if (null != underline)
					{
						metadata = FindBoundParameter(name, 0);
					}
					else
					{
						metadata = null;
					}

					if (metadata != null)
					{
						param.e(metadata.M());
					}

					if (isvalidate)
					{
						// The name is read again because it may have just been replaced with the
						// metadata name.
						name = param.e();

						if (name != null)
						{
							// A "#" and everything after it is dropped before lookup. For example,
							// "@id#2" is looked up as "id".
							int pd = name.IndexOf("#");
							if (0 <= pd)
							{
								name = name.Substring(0, pd);
							}

							int offset = 0;
							if (name.StartsWith("@"))
							{
								offset = 1;
							}

							if (null == FindParameter(name, offset))
							{
								throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The parameter '{0}' does not exist.", name);
							}
						}
					}
				}

				// This runs only when command parameters were given.
				if (null != bxy.GetNode())
				{
					n(bxy, bxu, u.hl());
				}
			}
		}

		protected internal ParameterInfo2 FindParameter(string name, int offset)
		{
			ParameterCollection2 parameters = GetProcedureParameters();
			for (int i = 0; i < parameters.G(); i++)
			{
				ParameterInfo2 metadata = parameters.f(i);
				// The offset skips that many leading characters of the searched name, such as a
				// "@" or "?" prefix.
				if (StringUtil.dg(metadata.M(), 0, name, offset))
				{
					return metadata; // searching against the ordinal value
				}
			}
			return null;
		}

		protected internal ParameterInfo2 FindBoundParameter(string name, int offset)
		{
			ItemList2<ParameterExpression> h = GetBoundValues();
			for (int i = 0; i < h.GetLength(); i++)
			{
				ParameterExpression instance = h.GetItem(i);
				if (StringUtil.dg(instance.w(), 1, name, offset))
				{
					ParameterCollection2 state = this.GetBoundParameters();

					//Get the matched result table parameter
					if (i < state.G())
					{
						return state.f(i);
					}
				}
			}
			return null;
		}

		protected internal ParameterInfo2 FindInputParameter(string name, int offset)
		{
			ParameterCollection2 boundParameters = GetBoundParameters();
			for (int i = 0; i < boundParameters.G(); i++)
			{
				ParameterInfo2 metadata = boundParameters.f(i);
				if (StringUtil.dg(metadata.M(), 0, name, offset))
				{
					return metadata; // searching against the ordinal value
				}
			}
			return null;
		}

		/// <summary>
		/// Some SQL Procedures are called to update and create scheme and 
		/// should reset the metadata cache.
		/// </summary>
		/// <returns></returns>
		private bool IsCacheResetProcedure()
		{
			string[] caches = (string[])bxv.Sm(ContextKey.CacheResetProcedures);
			if (null != caches)
			{
				ObjectName ft = GetProcedureName();
				if (null != ft && null != ft.H())
				{
					for (int i = 0; i < caches.Length; i++)
					{
						// Configured entries may end in ".rsb". The extension is stripped before
						// the procedure name is compared.
						if (StringUtil.ContainsItem(ft.H(), StripRsbExtension(caches[i])))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Attempts to detect if the interop procedure should be called.
		/// Sets the kind to 0 for interop procedures, 1 otherwise.
		/// </summary>
		/// <returns> 0 - system, 1 - user </returns>
		private int GetSystemProcedureKind()
		{
			if (-1 == procedureKind)
			{
				// The kind is set to 1 before the lookup, so if the name lookup throws, the
				// procedure is treated as a user procedure from then on.
				this.procedureKind = 1;
				ObjectName fn = GetProcedureName();
				if (null != fn)
				{
					foreach (string metadata in InteropProcedures)
					{
						if (StringUtil.ContainsItem(metadata, fn.H()))
						{
							this.procedureKind = 0;
							break;
						}
					}
				}
			}
			return procedureKind;
		}

		/// <summary>
		/// Creates parameters to call provider stored procedures
		/// </summary>
		private CacheReader ExecuteInteropProcedure()
		{
			ObjectName fn = GetProcedureName();
			MetadataStore store = new MetadataStore(u, null);
			// The script must exist, because interop procedures are sourced only from static
			// metadata.
			RequestInfo2 script = store.X(fn.H() + ".rsb", MetadataStore.bxk); // source everything from static SQL metadata

			if (null == script)
			{
				throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The procedure '{0}' does not exist.", fn.H());
			}

			ConnectionSettings arguments = new ConnectionSettings();
			if (null != bxu)
			{
				int count = bxu.L();
				for (int i = 0; i < count; i++)
				{
					CommandParameter param = bxu.w(i);
					// Argument names are lowercased so the script sees case-insensitive keys.
					arguments.V(param.e().ToLower(), param.U());
				}
			}

			BatchCollector collector = new BatchCollector();
			IConnectionContext context = store.t(PlanBuilder.hz(fn.H(), arguments), collector);
			store.M(context, script);

			// System calls return empty results
			CacheReader rd = new CommandResultBuilder(u, null).n(new ColumnDefinition[0], new ValueList<CookieCollection>()).O();
			return rd;
		}

		/// <summary>
		/// Gets column metadata for the procedure output, and back populates the descriptions. 
		/// </summary>
		protected internal virtual void BuildParameters()
		{
			// This runs before the metadata fetch, so a missing procedure fails with a clear
			// message.
			ValidateProcedureExists(); // Validate name-based procedure
			if (null == ProcedureParameters)
			{
				// only retrieve procedure columns if query passthrough mode
				if (IsQueryPassthrough())
				{
					// In passthrough mode the bound parameters come from the result columns,
					// numbered from 1. The other collections stay empty.
					BoundParameters = new ParameterCollection2();
					int i = 1;
					ColumnDefinition2[] columns = this.P().QQ();
					foreach (ColumnDefinition2 column in columns)
					{
						ParameterInfo2 info = new ParameterInfo2(i++, column.n, "", "", "", column.n, column.f, column.b,
													column.p, column.i, column.K, column.cgu, false, null, null, null);
						BoundParameters.e(info);
					}
					ProcedureParameters = new ParameterCollection2();
					InputParameters = new ParameterCollection2();
					BoundValues = new ItemList2<ParameterExpression>();
				}
				else
				{
					try
					{
						ObjectName ft = GetProcedureName();
						string catalog = ft.V(), schema = ft.n(), name = ft.H();

						// get all of the results
						ProcedureParameters = new ParameterCollection2(I().im(catalog, schema, name));
						ProcedureParameters = ConsolidateRowsets(ProcedureParameters); // consolidate all rows into one set

						InputParameters = new ParameterCollection2();

						if (ProcedureParameters != null)
						{
							foreach (ParameterInfo2 parameter in ProcedureParameters.GetAllParameters())
							{
								// A "*" input row is a placeholder for any columns. It is removed
								// and remembered in hasWildcardColumn.
								if ("*".Equals(parameter.M()) && 1 == parameter.b())
								{
									// remove the pseudo column from result parameters
									hasWildcardColumn = true;
									ProcedureParameters.M(parameter);
								}
								else if (parameter.b() == (short)1 || parameter.b() == (short)4 ||
												parameter.b() == (short)2)
								{
									InputParameters.e(parameter);
								}
							}
						}
					}
					catch (Exception e)
					{
						throw ExceptionFactory.WrapWithOption(e, ErrorCode.InvalidQuery);
					}

					// EXEC statements bind later, so here every input parameter is treated as
					// bound.
					if (null != bxy && null != bxy.GetNode() && bxy.GetKind() != StatementKind.Exec)
					{
						int count = InputParameters.G();

						BufferList<ParameterExpression> parameters = bxy.GetNode().U();

						BoundParameters = new ParameterCollection2();
						BoundValues = new ItemList2<ParameterExpression>(count);

						bool positional = false;

						// With no parameters, or when any one parameter reports D(), every
						// parameter is bound by position.
						if (parameters.Count == 0)
						{
							positional = true;
						}
						else
						{
							for (int i = 0; i < parameters.Count; i++)
							{
								ParameterExpression parameter = parameters.w(i);
								if (parameter.D())
								{
									positional = true;
									break;
								}
							}
						}
						if (positional)
						{
							//Bind parameters by position
							for (int i = 0; i < count; i++)
							{
								// Only the first parameters.L() inputs can be bound. For example,
								// 4 inputs and 2 arguments leave inputs 3 and 4 unbound.
								if (i < parameters.L())
								{
									ParameterExpression parameter = parameters.w(i);
									if (null != parameter && parameter.U())
									{
										ParameterInfo2 info = InputParameters.f(i);
										BoundParameters.e(info);
										BoundValues.Add(parameter);
									}
								}
								else
								{
									// missing trailing parameters must have a default value
									ParameterInfo2 info = InputParameters.f(i);
									// A trailing parameter left unbound is allowed only if it is
									// not required or has a default.
									if (info.n() && info.CT("default") == null)
									{
										throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The number of parameters specified does not match the number of required parameters to execute this procedure.", new object[0]);
									}
								}
							}
						}
						else
						{
							//Bind parameters by name
							for (int i = 0; i < parameters.Count; i++)
							{
								ParameterExpression parameter = parameters.w(i);
								if (null != parameter && parameter.U())
								{
									// Named binding skips the first character of the parameter
									// name, such as "@".
									ParameterInfo2 metadata = FindParameter(parameter.w(), 1);
									if (metadata == null)
									{
										throw ErrorFactory3.I(ErrorCode.InvalidQuery, "Unable to bind the parameter: {0}.", parameter.w());
									}

									// Other kinds, such as return values, are matched but not
									// bound.
									switch (metadata.b())
									{
										case 1: // add input parameters
										case 2: // add input/output parameters
										case 4: // add output parameters
											BoundParameters.e(metadata);
											BoundValues.Add(parameter);
											break;
									}
								}
							}

						}
					}
					else
					{
						BoundParameters = InputParameters;
						BoundValues = new ItemList2<ParameterExpression>();
					}
				}
			}
		}

		private bool IsQueryPassthrough()
		{
			bool passthrough = u.iQ(ContextKey.QueryPassthroughSupported, false) && u.il("QueryPassthrough", false);
			return passthrough;
		}

		/// <summary>
		/// Combines multiple rowsets into a consolidated rowset
		/// </summary>
		/// <param name="metadataTable">
		/// The procedure parameters, possibly holding several rowsets of the same procedure.
		/// </param>
		/// <returns>
		/// The rowset whose parameter count matches the count of the parameters specified.
		/// </returns>
		private ParameterCollection2 ConsolidateRowsets(ParameterCollection2 metadataTable)
		{
			ItemList2<ParameterInfo2> original = metadataTable.w();
			ItemList2<ItemList2<ParameterInfo2>> list = new ItemList2<ItemList2<ParameterInfo2>>();  // detect groups
			ItemList2<ParameterInfo2> currentGroup = null;
			string groupName = null;

			// group each rowsets together ordering from lower to highest index
			for (int i = 0; i < original.GetLength(); i++)
			{
				ParameterInfo2 row = original.GetItem(i);

				// Kinds 0, 5 and 6 are left out of a group, but such a row can still start a new
				// group.
				bool isExcluded = row.b() == 0 ||
											 row.b() == 5 ||
											 row.b() == 6;

				// Rows with the same name are grouped only while they are next to each other. The
				// same name appearing again after another name starts a new group.
				if (i > 0 && StringUtil.ContainsItem(groupName, row.H()))
				{
					// another row for the scheme group
					if (!isExcluded)
						currentGroup.Add(row);
				}
				else
				{
					groupName = row.H();
					currentGroup = new ItemList2<ParameterInfo2>(original.GetLength());
					if (!isExcluded)
						currentGroup.Add(row);
					list.Add(currentGroup);
				}
			}

			// Overloads are chosen by argument count. For example, with groups of 2 and 3
			// parameters and 3 arguments, the 3-parameter group is used. If no group fits, an
			// error is raised.
			if (list.GetLength() > 1)
			{
				// there are multiple rowsets on the table
				// Search which one matches the count of the parameters

				BufferList<ParameterExpression> parameters = bxy.GetNode().U();
				for (int i = 0; i < list.GetLength(); i++)
				{
					ItemList2<ParameterInfo2> metadata = list.GetItem(i);
					if (parameters.L() == metadata.GetLength())
					{
						// found the appropriate rowset
						return new ParameterCollection2(metadata.ToArray());
					}
				}

				throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The number of parameters specified does not match the number of required parameters to execute this procedure.", new object[0]);
			}

			// A single group is returned unfiltered, including rows of the excluded kinds.
			return metadataTable;
		}

		private static string StripRsbExtension(string name)
		{
			string r;
			if (StringUtil.dF(name, ".rsb", true))
			{
				// Removes the 4-character extension. For example, "sp_x.rsb" becomes "sp_x".
				r = StringHelper.b(name, 0, name.Length - 4);
			}
			else
			{
				r = name;
			}
			return r;
		}

		/* Build Executable QUery */
		public static IPositionalParameters CreateCallFromArguments(StatementContext context,
										ObjectName procedureName,
										ParameterCollection2 procedureParameters,
										CommandParameterList arguments)
		{
			// convert this into a result view
			KeyedStore<string, ParameterExpression> values = new KeyedStore<string, ParameterExpression>();
			using (BufferEnumerator<CommandParameter> enumerator = arguments.M())
			{
				while (enumerator.MoveNext())
				{
					CommandParameter argument = enumerator.Current;
					if (null == argument)
						continue;

					string name = argument.e();
					// Keys are lowercased so they match the lowercased parameter names in
					// BuildCall. A later duplicate name goes through the same store call with the
					// same key.
					values.e(name.ToLower(), new ParameterExpression(name));
				}
			}
			return BuildCall(context,
															procedureName,
															procedureParameters,
															values);
		}

		/// <summary>
		/// Converts an EXEC statement into a callable query with the {call } syntax.
		/// </summary>
		/// <returns></returns>
		public static IPositionalParameters CreateCallFromExec(StatementContext context,
										ObjectName procedureName,
										ParameterCollection2 procedureParameters,
										ExecParameterSource source)
		{
			BufferList<Clause> clauses = source.NQ();
			// look for the binding, first detected type is used.
			bool isPositional = false;
			// An EXEC with no arguments is converted positionally, which fills every slot with a
			// default.
			if (clauses.L() == 0)
			{
				isPositional = true;
			}
			else
			{
				ColumnExpression first = (ColumnExpression)clauses.w(0);
				// Only the first clause decides the mode. A mix of positional and named arguments
				// is rejected in either branch.
				isPositional = StringUtil.IsBlank(first.D());
			}

			if (isPositional)
			{
				// legacy conversion when the value names are missing.
				return BuildPositionalCall(context,
										  procedureName,
										  procedureParameters,
										  clauses);
			}
			else
			{
				KeyedStore<string, ParameterExpression> values = new KeyedStore<string, ParameterExpression>();
				using (BufferEnumerator<Clause> enumerator = clauses.M())
				{
					while (enumerator.MoveNext())
					{
						Clause clause = enumerator.Current;
						if (StringUtil.IsBlank(clause.D()))
						{
							throw ErrorFactory3.I(ErrorCode.InvalidQuery, "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
						}
						string name = clause.D().ToLower();
						if (name.StartsWith("@"))
							name = StringHelper.e(name, 1);
						ParameterExpression value = (ParameterExpression)clause.Na();
						values.e(name, value);
					}
				}

				return BuildCall(context,
												procedureName,
												procedureParameters,
												values);
			}
		}

		/// <summary>
		/// Creates the executable query
		/// </summary>
		/// <returns></returns>
		private static IPositionalParameters BuildCall(StatementContext context,
										ObjectName procedureName,
										ParameterCollection2 procedureParameters,
										KeyedStore<string, ParameterExpression> values)
		{
			IPositionalParameters call = new IPositionalParameters(context);
			call.uv(procedureName); // reference 
			call.L(procedureName.H());

			BufferList<ParameterExpression> arguments = new BufferList<ParameterExpression>();

			int count = procedureParameters.G();
			for (int i = 0; i < count; i++)
			{
				string column; // parameter name
				string lowerName; // lowercase name
				if (!IsCallableParameter(procedureParameters.GetParameter(i)))
					continue;

				column = procedureParameters.GetParameterName(i);
				lowerName = column.ToLower();

				// Procedure parameters that no argument names get a default placeholder, so the
				// call always lists one value per callable parameter.
				if (values.ContainsKey(lowerName))
				{
					arguments.Add(values.e(lowerName));
				}
				else
				{
					arguments.Add(new ParameterExpression(AggregateCall.A()));
				}
			}
			call.M(arguments);

			return call;
		}

		/// <summary>
		/// 'Best Fit' conversion, assuming the order of required parameters are the same
		/// the order of the parameters in the procedure. The parameters converted are just
		/// IN and IN-OUT parameters.
		/// </summary>
		/// <returns></returns>
		private static IPositionalParameters BuildPositionalCall(StatementContext context,
										   ObjectName procedureName,
										   ParameterCollection2 procedureParameters,
										   BufferList<Clause> clauses)
		{
			IPositionalParameters call = new IPositionalParameters(context);
			call.uv(procedureName); // reference 
			call.L(procedureName.H());

			// count the parameters that can be passed to the call
			int remaining = 0;

			for (int i = 0; i < procedureParameters.G(); i++)
			{
				if (IsCallableParameter(procedureParameters.GetParameter(i)))
					remaining++;
			}

			BufferList<ParameterExpression> arguments = new BufferList<ParameterExpression>();
			using (BufferEnumerator<Clause> enumerator = clauses.M())
			{
				while (enumerator.MoveNext())
				{
					Clause clause = enumerator.Current;
					// Arguments beyond the callable count are ignored. For example, 3 callable
					// parameters and 5 clauses use the first 3 clauses.
					if (0 == remaining)
						continue;
					remaining--;
					if (!StringUtil.IsBlank(clause.D()))
					{
						throw ErrorFactory3.I(ErrorCode.InvalidQuery, "Error converting EXEC query to CALL syntax: {0}", "Cannot mix named and positional EXEC parameters");
					}
					ParameterExpression value = (ParameterExpression)clause.Na();
					arguments.Add(value);
				}
			}


			// Missing trailing arguments are padded. For example, 3 callable parameters and 1
			// clause give 1 value plus 2 defaults.
			while (remaining > 0)
			{
				arguments.Add(new ParameterExpression(AggregateCall.A()));
				remaining--;
			}

			call.M(arguments);

			return call;
		}

		/// <summary>
		/// Parameter that can be referenced via call procedure syntax
		/// </summary>
		/// <param name="a"></param>
		/// <returns></returns>
		private static bool IsCallableParameter(ParameterInfo2 a)
		{
			// Kinds 1, 4 and 2 are the ones a CALL lists. Other kinds never receive a slot.
			bool result = (1 == a.b() || 4 == a.b() || 2 == a.b());
			return result;
		}

		/// <summary>
		/// Provider Stored Procedures that require interop
		/// </summary>
		private static string[] InteropProcedures =
		{
			"sys_installtriallicense", // eval and install license key calls, does not required syncing
			"sys_activatelicense"
		};

	}


	/// <summary>
	/// Uses the mapping carried by the statement, when there is one, for the name and the
	/// parameters. Arguments are always bound without name checks.
	/// </summary>
	internal sealed class ChildProcedureStatement : StoredProcedureStatement
	{
		protected internal override ObjectName GetProcedureName()
		{
			ObjectName underline;
			if (null == bxy.AsTruncate())
			{
				underline = base.GetProcedureName();
			}
			else
			{
				underline = bxy.AsTruncate().NN(); // get catalog, schema from mapping
			}

			return underline;
		}

		protected internal override void BindArguments()
		{
			n(bxy, bxu, u.hl());
		}

		protected internal override void BuildParameters()
		{
			if (null == bxy.AsTruncate())
			{
				// Without a mapping, the metadata is cleared so the base class rebuilds it every
				// time.
				ProcedureParameters = null;
				base.BuildParameters();
			}
			else
			{
				ValidateProcedureExists();
				if (null == ProcedureParameters)
				{
					ObjectName fn = GetProcedureName();

					try
					{
						string catalog = fn.V(), schema = fn.n(), name = fn.H();
						ProcedureParameters = new ParameterCollection2(I().im(catalog, schema, name));
						InputParameters = new ParameterCollection2();
						foreach (ParameterInfo2 instance in ProcedureParameters.GetAllParameters())
						{
							if ("*".Equals(instance.M()) && 1 == instance.b())
							{
								ProcedureParameters.M(instance);
								hasWildcardColumn = true;
							}
							else if (instance.b() == (short)1 || instance.b() == (short)4 ||
											instance.b() == (short)2)
							{
								InputParameters.e(instance);
							}
						}
					}
					catch (Exception e)
					{
						throw ExceptionFactory.WrapWithOption(e, ErrorCode.InvalidQuery);
					}

					if (null != bxy && null != bxy.GetNode() && bxy.GetKind() == StatementKind.Exec) // EXEC
					{
						BoundParameters = new ParameterCollection2();
						BoundValues = new ItemList2<ParameterExpression>();

						BufferList<Clause> a = bxy.GetNode().NQ();

						for (int index = 0; index < a.L(); index++)
						{
							Clause underline = a.w(index);
							ParameterExpression b = (ParameterExpression)underline.Na();

							if (!b.U())
							{
								// Arguments without U() set are never bound.
								continue; // skip local or output parameters from the execute statement
							}
							else if (!b.D())
							{
								ParameterInfo2 info = FindParameter(underline.D(), 0); // get the metadata from the underline

								if (null == info)
								{
									// also try with a pound
									int pd = underline.D().IndexOf("#");
									if (0 <= pd)
									{
										info = FindParameter(underline.D().Substring(0, pd), 0);
									}
									else if (StringUtil.NB(underline.D(), "@"))
									{
										info = FindParameter(underline.D(), 1);
									}
									else
									{
										info = FindParameter("@" + underline.D(), 0); // no prefixed value
									}
								}

								if (null == info)
								{
									throw ErrorFactory3.I(ErrorCode.InvalidQuery, "The parameter '{0}' does not exist.", underline.D());
								}

								BoundParameters.e(info);
								BoundValues.Add(b);
							}
						}
					}
				}
			}
		}

	}
}

/*
 * Abstract base builder that decides how a statement is answered. PrepareSchema fixes CacheMode on
 * first use and registers the select columns. BuildStatement then tries, in order, a describe-only
 * result, a procedure call, a read-only plan, direct execution, a cache-backed run, and finally
 * the subclass's CreateStatement. In the cache path the referenced tables are refreshed and every
 * column gets an alias. The rewritten query then runs against a cache session, and its results are
 * mapped back onto the original select list. Procedure results are described from the parameter
 * metadata of the procedure named by the table function.
 */
using System;

namespace DataProviderSettings
{
	abstract class QueryBuilderBase : StatementBase
	{
		protected internal abstract IRowSet CreateStatement();

		protected internal override void PrepareSchema()
		{
			// CacheMode 0 means not yet chosen. It becomes 2 when autocache is on and the query is
			// not a table model, otherwise 1, and any value set earlier through SetCacheMode is
			// kept.
			if (CacheMode == 0)
				CacheMode = (query.AsTableModel() == null && this.session.GetBoolSetting("autocache", false)) ? 2 : 1;

			if (query.AsSelectModel() != null && query.AsSelectModel().GetSelectList() != null)
				QueryRewriter.RegisterColumns(query.AsSelectModel().GetSelectList());

			// Native queries skip the base schema preparation entirely.
			if (!settings.IsNativeQuery())
				base.PrepareSchema();
		}

		protected internal override IRowSet BuildStatement()
		{
			// offset may already have been changed by CachingQueryBuilder.RewriteQuery before this
			// check.
			bool describeOnly = StatementFlags.IsDescribeOnly(offset);

			if (describeOnly)
			{
				// In describe mode a table-function select is answered from procedure metadata
				// without executing anything.
				if (IsProcedureCall(query))
				{
					IRowSet stmt = BuildProcedureResult();
					return stmt;
				}

				// With SkipSchemaGeneration on, describe mode falls through to the paths below,
				// where the cache path is still excluded.
				if (!session.GetBoolOption(CacheFeature.SkipSchemaGeneration, false))
				{
					// A select with an empty target name requires every select item to name its
					// table, and it throws before any schema work otherwise.
					if (query.AsSelectModel() != null && query.AsSelectModel().GetTargetName().Equals(""))
					{
						ColumnList<CommandNode> select = query.AsSelectModel().GetSelectList();

						using (RowValueEnumerator<CommandNode> enum_ = select.Enumerate())
						{
							while (enum_.MoveNext())
							{
								CommandNode item = enum_.Current;

								if (!ExpressionHelper.HasTableName(item)) throw ErrorFactory.Create("Core", ErrorFactory.Format("The table name is not specified."));
							}
						}

						// The schema generator is run disabled, with status "Disable", over an
						// empty row set that has no columns.
						IRowSet selectBom = (new ResultBuilder(session, null)).FromRows(new ColumnInfo[0], new IndexedStringList<RowValues>()).Build();

						ProgressStatus status = new ProgressStatus(session, null, null, new ColumnInfo[0]);
						status.SetState(CacheFeature.ExecutionStatus, "Disable");

						SchemaGeneratorRowSet gen = new SchemaGeneratorRowSet(session, query.GetStatement(), selectBom);
						gen.SetSource(new ColumnListSource(selectBom.GetColumns()));
						gen.SetStatus(status);
						gen.SetEnabled(false);
						gen.Run();
						return gen;
					}

					ParsedStatement ph_bbd = GetSource();

					// Select items are resolved against the FROM clause of the normalised source,
					// matching case-insensitively when IgnoreCase is on, and only column
					// descriptions are returned.
					ColumnTranslator translated = new ColumnTranslator(session.GetBoolOption(CacheFeature.IgnoreCase, false));
					translated.SetFrom(ph_bbd.GetStatement().GetFromClause());

					ColumnList<CommandNode> columns = ph_bbd.GetStatement().GetSelectList();
					ColumnResolver resolver = new ColumnResolver((IDataSource)session, ph_bbd.GetStatement());

					for (int i = 0; i < columns.Size(); i++)
					{
						resolver.Resolve(columns.ItemAt(i), translated);
					}

					return (new ResultBuilder(session, null)).ForColumns(translated.GetColumns(), null, this.schemaInfo);
				}
			}

			if (IsProcedureCall(query))
			{
				// Procedure calls run through a ProcedureContext, with the new DefaultCursor kept
				// in dataReader.
				ProviderContext scanner = new ProcedureContext(connection, null);
				dataReader = new DefaultCursor(connection, new CommandRequest(query, GetParameterMode(), (String)null, (String)null));

				return scanner.ExecuteStatement(dataReader, parameters, GetOffset());
			}

			// Read-only statements are built as a SelectPlan over an empty row list, using the
			// column metadata loaded by GetSource.
			if (readOnlyFlag)
			{
				ParsedStatement ph_bbd = GetSource();
				SelectPlan sel = new SelectPlan(session, ph_bbd.GetStatement(), new RowList<IValueTree>());

				sel.SetColumnMetadata(columnMetadata);

				return (new ResultBuilder(session, sel)).ForPlan(new DefaultPlanVisitor(), ph_bbd.GetStatement(), true).Build();
			}

			// These are the same conditions as CachingQueryBuilder.HasColumnFilter, and such
			// queries go straight to DirectExecutor.
			if (settings.IsNativeQuery() || session.GetBoolOption(CacheFeature.QueryPassthrough, false) || query.AsSelectModel() == null || !query.AsSelectModel().GetTargetName().Equals(""))
			{
				return (new DirectExecutor(session, null)).Execute(query);
			}

			if (!describeOnly && CacheMode == 2)
			{
				ColumnList<ClientInfo> vectorItems = ExpressionHelper.GetTables(query.GetStatement());
				// Tables are refreshed first so the cache is updated before the aliased query
				// runs.
				RefreshCache(vectorItems);

				CacheQueryStatement gen = new CacheQueryStatement();

				// The query is reparsed from its source text, so alias rewriting and hints change
				// a separate copy and leave query itself untouched.
				ParsedStatement fsin_bbd = ParsedStatement.Parse(query.GetSourceText());

				CacheConnectionInfo cacheInfo = CacheConnectionInfo.Parse(session.BuildCacheConnectionString(), null, null);

				int size = vectorItems.Size();
				ColumnMap<String, String> cachedAliases = new ColumnMap<String, String>();
				ColumnMap<String, ColumnInfo> reverse = new ColumnMap<String, ColumnInfo>();
				AliasMap fieldNames = new AliasMap();

				for (int i = 0; i < size; i++)
				{
					ClientInfo item = vectorItems.ItemAt(i);

					// Every column of every referenced table is aliased, not only the selected
					// ones. reverse maps each alias back to its column so that result columns can
					// be typed afterwards.
					ColumnSet fields = ConnectionParser.LoadColumns(session, item.GetCatalog(), item.GetSchema(), item.GetTable());

					int count = fields.GetCount();

					for (int j = 0; j < count; j++)
					{
						ColumnInfo field = ((ColumnCollection<ColumnInfo>)fields).GetItem(j);

						// The alias uses the cache's prefix and is case-insensitive when the cache
						// is not case sensitive; the aliases issued so far are passed in through
						// cachedAliases.
						String alias = AliasGenerator.CreateAlias(cachedAliases, item, field.GetColumnName(), cacheInfo.AliasPrefix, !cacheInfo.IsCaseSensitive);

						// The key is the quoted form of the qualified table name followed by the
						// column in brackets; for example, table T with column C gives the quoted
						// form of "T[C]".
						String full = KeywordHelper.QuoteIdentifier(item.GetQualifiedName() + "[" + field.GetColumnName() + "]");

						cachedAliases.Put(full, alias);
						reverse.Put(alias, field);

						fieldNames.AddColumn(item.GetCatalog(), item.GetSchema(), item.GetTable(), field.GetColumnName());
						fieldNames.SetAlias(item.GetCatalog(), item.GetSchema(), item.GetTable(), field.GetColumnName(), alias);
					}
				}

				// Rewrites column references in the copy to the aliases registered above.
				fieldNames.Apply(fsin_bbd);

				HintVisitor hintsVisitor = new HintVisitor();
				hintsVisitor.SetMode(1);
				hintsVisitor.Visit(fsin_bbd);

				gen.Attach(connection);
				gen.SetQuery(fsin_bbd);
				gen.SetParameterMode(1);
				gen.ResolveSchemaInfo();

				// The query executes on a session from session.CreateCache(false) rather than on
				// the provider itself.
				gen.SetExternalSession(session.CreateCache(false));

				IRowSet bom = gen.Execute(parameters);
				ColumnInfo[] tables = bom.GetColumns();

				ColumnInfo[] viewFields = new ColumnInfo[tables.Length];

				ParsedStatement source = query;
				if (query.AsSelectModel() != null && query.AsSelectModel().RequiresNormalization())
				{
					source = QueryNormalizer.Normalize(query, this);
				}

				// Result column i is paired with select item i of the original query, normalised
				// when required, which supplies the output names and casts.
				ColumnList<CommandNode> select = source.GetStatement().GetSelectList();

				for (int i = 0; i < tables.Length; i++)
				{
					CommandNode column = select.ItemAt(i);
					ColumnInfo dest = tables[i];

					ColumnInfo field = reverse.Get(dest.GetColumnName());

					// A result column whose name is not a registered alias keeps the cache's own
					// column info.
					if (field == null)
					{
						String name = column.IsNamed() ? column.GetName() : column.GetText();

						viewFields[i] = ColumnDescriptor2.Create(i, null, null, column.GetText(), name, dest);
					}
					else
					{
						String name = column.IsNamed() ? column.GetName() : column.GetText();

						// A CAST in the select item overrides the source column's type name.
						String type = column.GetCast() == null ? field.GetTypeName() : column.GetCast().GetTypeName();

						viewFields[i] = ColumnDescriptor2.Create(i, field.GetTypeName(), type, column.GetText(), name, field);
					}
				}

				CachedViewRowSet viewer = new CachedViewRowSet(session, bom, viewFields);
				return viewer;
			}

			// Everything not handled above goes to the subclass, for example CachingQueryBuilder's
			// cursor reuse.
			return CreateStatement();
		}

		public override void ApplyColumnList(ParsedStatement statement)
		{
			base.ApplyColumnList(statement);
		}

		/// <summary>
		/// Builds a refresh statement for the given tables and runs it on this connection with a
		/// CacheTolerance of 600 when unset. A missing cache connection string or provider is taken
		/// from the session's connection cache.
		/// </summary>
		private void RefreshCache(ColumnList<ClientInfo> tables)
		{
			RequestSender builder = RequestSender.Create();
			RefreshStatementModel refresh = new RefreshStatementModel(null);
			refresh.SetTables(tables);
			builder.SetStatement(refresh);

			CacheRefreshStatement stmt = new CacheRefreshStatement(false);
			stmt.Attach(connection);
			stmt.SetQuery(ParsedStatement.Parse(builder.Build()));
			stmt.SetParameterMode(1);
			stmt.ResolveSchemaInfo();
			stmt.Tolerance = session.GetIntSetting("CacheTolerance", 600);

			if (stmt.Options != null && KeywordHelper.IsNullOrEmpty(stmt.Options.CacheConnection))
				stmt.Options.CacheConnection = session.GetConnectionCache().GetConnectionString();

			if (stmt.Options != null && KeywordHelper.IsNullOrEmpty(stmt.Options.CacheProvider))
				stmt.Options.CacheProvider = session.GetConnectionCache().GetProvider();

			stmt.Execute(new ColumnBinder());
		}

		protected internal ParsedStatement GetSource()
		{
			ParsedStatement p_bbd = ResolveSource(null);
			return p_bbd;
		}

		protected internal ParsedStatement ResolveSource(String vr)
		{
			// Column metadata is loaded first; query is returned as is unless its select requires
			// normalisation, in which case a normalised copy is returned.
			LoadColumnMetadata();
			ParsedStatement p_bbd = query;
			if (query.AsSelectModel() != null && query.AsSelectModel().RequiresNormalization())
			{
				p_bbd = QueryNormalizer.Normalize(query, this);
			}

			return p_bbd;
		}

		private IRowSet BuildProcedureResult()
		{
			if (query.AsSelectModel() != null)
			{
				RestrictionBag stmt = query.AsSelectModel();
				ClientInfo proc_name = stmt.GetTableFunction();

				// For the ExecSp table function, matched case-insensitively, the procedure is
				// taken from the first argument and replaces schemaInfo. An ExecSp call with no
				// arguments throws.
				if (proc_name != null && proc_name.IsFunction() && KeywordHelper.EqualsIgnoreCase("ExecSp", proc_name.GetTable()))
				{
					ColumnList<EntityLink> bom_param_list = proc_name.GetArguments().GetLinks();
					if (bom_param_list != null && bom_param_list.Size() > 0)
						this.schemaInfo = TableNameResolver.Resolve(bom_param_list.ItemAt(0));
					else
						throw ErrorFactory.Create("ExecSP", "There is no parameters specified in the ExecSP TableValueFunction.");
				}
			}

			// Callers reach this only after IsProcedureCall, which requires a select model, so
			// this is not null.
			RestrictionBag p_bbd = query.AsSelectModel();
			ColumnList<CommandNode> p_select = p_bbd.GetSelectList();
			ColumnSet bomFields = BuildProcedureColumns(p_select);

			IRowSet gen = (new ResultBuilder(connection, null)).ForColumns(bomFields, null, this.schemaInfo);
			return gen;
		}

		private ColumnSet BuildProcedureColumns(ColumnList<CommandNode> select)
		{
			ProcedureInfo p_tk = connection.GetProcedureResults(this.schemaInfo.GetCatalog(), this.schemaInfo.GetSchema(), this.schemaInfo.GetTable());

			ColumnSet bomFields = new ColumnSet();

			using (RowValueEnumerator<CommandNode> enum_ = select.Enumerate())
			{
				while (enum_.MoveNext())
				{
					CommandNode item = enum_.Current;

					// A * item expands to every parameter whose column type is 6, numbered from 0.
					// Named items must match such a parameter case-insensitively or an error is
					// thrown.
					if (item is AllColumnsNode)
					{
						int i = 0;

						ProcedureParameterInfo[] pot = p_tk.GetParameters();
						for (int j = 0; j < pot.Length; j++)
						{
							ProcedureParameterInfo todi = pot[j];
							if (todi.GetColumnType() == 6)
							{
								bomFields.AddColumn(new ColumnDescriptor2(i++, todi.GetCatalog(), todi.GetSchema(), todi.GetProcedureName(), todi.GetProcedureName(), todi.GetName(), todi.GetName(), todi.GetDataType(), 0, todi.GetLength(), todi.GetScale(), todi.GetTypeName(), false, false, false, true, true, false, false, null, null, null));
							}
						}
					}
					else
					{
						String itemName = item.GetText();
						String itemAlias = item.IsNamed() ? item.GetName() : item.GetText();
						bool found = false;

						for (int i = 0; i < p_tk.GetParameterCount(); i++)
						{
							ProcedureParameterInfo todi = p_tk.GetParameter(i);
							if (todi.GetColumnType() == 6 && KeywordHelper.EqualsIgnoreCase(todi.GetName(), itemName))
							{
								// Named items use the parameter's position i as the ordinal, so
								// ordinals may skip numbers, unlike those produced by the * case.
								bomFields.AddColumn(new ColumnDescriptor2(i, todi.GetCatalog(), todi.GetSchema(), todi.GetProcedureName(), todi.GetProcedureName(), itemName, itemAlias, todi.GetDataType(), 0, todi.GetLength(), todi.GetScale(), todi.GetTypeName(), false, false, false, true, true, false, false, null, null, null));
								found = true;
								break;
							}
						}

						if (!found)
							throw ErrorFactory.Create("", "The column [{0}] does not exist.", itemName);
					}
				}
			}

			return bomFields;
		}

		private static bool IsProcedureCall(ParsedStatement p_bbd)
		{
			if (p_bbd.AsSelectModel() != null)
			{
				RestrictionBag stmt = p_bbd.AsSelectModel();
				ClientInfo proc_name = stmt.GetTableFunction();

				// Any select whose table function reports IsFunction counts as a procedure call.
				if (proc_name != null && proc_name.IsFunction())
				{
					return true;
				}
			}

			return false;
		}

		public void SetCacheMode(int mode)
		{
			CacheMode = mode;
		}

		protected internal override void OnPreBind()
		{
			// When bit value 2 of the fetch size is set, binding requires a connection that exists
			// and is open; codes 240 and 201 distinguish the two failures.
			if ((GetFetchSize() & 2) > 0)
			{
				if (connection == null)
					throw DriverErrors.FromCode(240);

				if (!connection.IsOpen())
					throw DriverErrors.FromCode(201);
			}
		}

		protected internal override void ValidateQuery()
		{
			// Does not call the base validation, so only catalog restrictions are applied;
			// ExportQueryBuilder adds its own permission check after this.
			ApplyCatalogRestrictions();
		}

		/// <summary>
		/// Stays 0 until PrepareSchema or SetCacheMode sets it; BuildStatement takes the cache path
		/// only at 2.
		/// </summary>
		protected internal int CacheMode = 0;		// modes ( 0, 1 , 2 )
	}
}

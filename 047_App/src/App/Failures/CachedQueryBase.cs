/*
 * Runs a query held in E by choosing one of several execution paths. Configure must run before
 * BuildQuery, because BuildQuery reads the CacheMode that Configure resolves from 0 to 1 or 2.
 * BuildQuery tries these paths in order. First comes a column-only result when gZC.c(eky) holds.
 * Next, a table-function source goes straight to a provider call. A writer-based result is used
 * when ela is set. Otherwise an autocache path runs CacheTable for each referenced table and then
 * executes a remapped command. Last comes the abstract BuildResult. ExecuteStoredProcedure and
 * BuildProcedureColumns answer an ExecSp table function, keeping what nDB.p derives from its first
 * argument in i.
 */
using System;
using rxo224B;
namespace App.Failures
{
	internal abstract class CachedQueryBase : QueryBase
	{
		/// <summary>
		/// Fallback producer that BuildQuery calls when none of its earlier paths returns a result.
		/// </summary>
		protected internal abstract IQueryResult BuildResult();
		/// <summary>
		/// A value set here before Configure is kept, because Configure replaces CacheMode only
		/// while it is still 0.
		/// </summary>
		public void SetCacheMode(int a)
		{
			this.CacheMode = a;
		}
		protected internal override void CheckPrerequisites()
		{
			// The checks run only when the bit with value 2 is set in kC(). For example, kC() of 6
			// gives 6 & 2 = 2 and both checks run, while 5 gives 0 and the method returns at once.
			// W must then be non-null and W.K() must be true, and each failure throws its own
			// gml.F error.
			bool a = (this.kC() & 2) <= 0;
			if (!a)
			{
				a = !(this.W == null);
				if (!a)
				{
					throw gml.F(240);
				}
				a = this.W.K();
				if (!a)
				{
					throw gml.F(201);
				}
			}
		}
		protected internal override void PrepareExecution()
		{
			bool a = this.W.PA();
			if (!a)
			{
				this.HL();
			}
		}
		protected internal override void Configure()
		{
			// A CacheMode of 0 means not yet chosen. It becomes 2 only when E.CF() is null and the
			// "autocache" setting is true (its default is false), and otherwise 1. Only mode 2
			// enables the autocache branch of BuildQuery.
			bool a = !(this.CacheMode == 0);
			if (!a)
			{
				a = (this.E.CF() != null || !this.eku.vG("autocache", false));
				if (!a)
				{
					this.CacheMode = 2;
				}
				else
				{
					this.CacheMode = 1;
				}
			}
			// The nRZ pass runs only when E has a source node that also has a column list from
			// Cv().
			a = (this.E.O() == null || this.E.O().Cv() == null);
			if (!a)
			{
				new nRZ().Wf(this.E);
			}
			a = elf.U();
			if (!a)
			{
				base.Configure();
			}
		}
		protected internal override IQueryResult BuildQuery()
		{
			// flag is read again at the autocache decision, where a true value rules autocache
			// out.
			bool flag = gZC.c(this.eky);
			IQueryResult result;
			if (flag)
			{
				// An ExecSp table function, even nested inside other sources, is answered from
				// procedure metadata. Any other function source falls through to the general paths
				// below.
				bool flag2 = CachedQueryBase.ContainsFunctionSource(this.E.O());
				if (flag2)
				{
					bool flag3 = this.E.O() != null && this.E.O().CX() != null && StringUtil2.pk("ExecSp", this.E.O().CX().K());
					if (flag3)
					{
						result = this.ExecuteStoredProcedure();
						return result;
					}
				}
				else
				{
					bool flag4 = !this.eku.vP((PgY)142, false);
					if (flag4)
					{
						// A source whose R() is empty has no table. Every select column must then
						// pass nmK.ji, and the query yields an empty row set whose settings are
						// marked "Disable".
						bool flag5 = this.E.O() != null && this.E.O().R().Equals("");
						if (flag5)
						{
							ExpressionCursor<ColumnExpression> cursor = this.E.O().Cv().q();
							try
							{
								while (cursor.MoveNext())
								{
									ColumnExpression current = cursor.Current;
									bool flag6 = !nmK.ji(current);
									if (flag6)
									{
										throw nnn.N("Core", nnn.F("The table name is not specified.", new object[0]), new object[0]);
									}
								}
							}
							finally
							{
								if (cursor != null)
								{
									((IDisposable)cursor).Dispose();
								}
							}
							IQueryResult emptyResult = new nHm(this.eku, null).T(new ColumnInfo[0], new RowSource<ObjectList>()).j();
							ngm disableSettings = new ngm(this.eku, null, new ColumnInfo[0]);
							disableSettings.d((PgY)125, "Disable");
							nlg queryResult = new nlg(this.eku, this.E.e(), emptyResult);
							queryResult.b(new nUl(emptyResult.GetRows()));
							queryResult.d(disableSettings);
							queryResult.q(false);
							queryResult.K();
							result = queryResult;
							return result;
						}
						// Each select column is resolved into collector. The first error it
						// records is thrown at once, so later columns are not resolved.
						NativeCommand command = this.E;
						nHD collector = new nHD(this.eku.vP((PgY)55, false));
						collector.d(command.e().Cy());
						collector.O(this.eku.nX("PseudoColumns"));
						ExpressionList<ColumnExpression> columns = command.e().Cv();
						nDv resolver = new nDv(this.eku, command.e());
						int num = 0;
						while (num < columns.K())
						{
							resolver.w(columns.T(num), collector);
							bool flag7 = collector.U() != null;
							if (flag7)
							{
								throw collector.U();
							}
							num++;
						}
						// With i null, only the collected column layout is returned, with no rows.
						// Otherwise nHm.p builds the result from E, the columns and i.
						bool flag8 = this.i == null;
						if (flag8)
						{
							result = new nHm(this.W, null).T(collector.N().x(), new RowSource<ObjectList>()).j();
							return result;
						}
						result = new nHm(this.eku, null).p(this.E, collector.N(), null, this.i);
						return result;
					}
				}
			}
			// A table function sitting directly at the source goes to an nDx provider; unlike
			// ContainsFunctionSource, nested functions are not followed here. The session is kept
			// in ekv.
			bool flag9 = !this.elf.U() && CachedQueryBase.HasFunctionSource(this.E);
			if (flag9)
			{
				nDx provider = new nDx(this.W, this.eku.WW());
				this.ekv = provider.En(new DbCommandRequest(this.E, this.x(), null, null));
				result = provider.rD(this.ekv, this.ekt, base.L());
			}
			else
			{
				// The result is built from the context command, which may be a gEH rewrite of E,
				// through an nHW writer configured with elb.
				bool flag10 = this.ela;
				if (flag10)
				{
					NativeCommand context = this.GetContext();
					nHW writer = new nHW(this.eku, context.e(), new CellList<ConfigProvider>());
					writer.iB(this.elb);
					result = new nHm(this.eku, writer).K(new gBg(), context.e(), true).j();
				}
				else
				{
					// A blank setting falls back to "UserViews". The tracker then records whether
					// any table in E has that schema.
					string text = this.W.nX("UserViewsSchemaName");
					bool flag11 = StringUtil2.TU(text);
					if (flag11)
					{
						text = "UserViews";
					}
					CachedQueryBase.CacheTableTracker tracker = new CachedQueryBase.CacheTableTracker(text);
					tracker.Wf(this.E);
					// This condition is the exact negation of MetadataCachedQuery.NeedsRewrite.
					// When it holds, a query whose e() is not a BinaryNode goes to nJg, while a
					// BinaryNode one falls through to BuildResult.
					bool flag12 = !this.elf.U() && !this.eku.vP((PgY)140, false) && this.E.O() != null && (this.E.O().CX() == null || nmK.q(this.E.O().CX().K()));
					if (flag12)
					{
						bool flag13 = this.E.e() is BinaryNode;
						if (!flag13)
						{
							result = new nJg(this.eku, null).T(this.E);
							return result;
						}
					}
					else
					{
						// Autocache requires all three: CacheMode 2, a false gZC.c(eky) and no
						// table from the user-views schema.
						bool flag14 = !flag && !tracker.HasMatched() && this.CacheMode == 2;
						if (flag14)
						{
							ExpressionList<Expr> tables = nmK.Y(this.E.e());
							try
							{
								for (int k = 0; k < tables.K(); k++)
								{
									this.CacheTable(tables.T(k));
								}
							}
							catch (System.Exception ex)
							{
								// Wrapping here means the first table that fails aborts the whole
								// query, with the original exception attached.
								throw nnn.j("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, new object[]
								{
									StringUtil2.mP(ex)
								});
							}
							gWF cacheQuery = new gWF();
							// The column mapper and ordering passes below are applied to
							// cacheCommand, which comes from E.Cr(), rather than to E.
							NativeCommand cacheCommand = (NativeCommand)this.E.Cr();
							PaE cacheOptions = PaE.vD(this.eku.WS(), null, null);
							int num2 = tables.K();
							KeyValueMap<string, string> aliases = new KeyValueMap<string, string>();
							KeyValueMap<string, ColumnInfo> columnsByAlias = new KeyValueMap<string, ColumnInfo>();
							POR columnMapper = new POR();
							// Every column of every table gets an alias. gWC.T sees the aliases
							// assigned so far, and the key is TJ applied to table.d() plus the
							// bracketed column name; table "T" with column "Id" gives "T[Id]".
							// columnsByAlias later maps result columns back to their source
							// ColumnInfo.
							int num3 = 0;
							while (num3 < num2)
							{
								Expr table = tables.T(num3);
								IndexList tableColumns = gEv.p(this.eku, table.j(), table.q(), table.K());
								int num4 = tableColumns.h();
								for (int i = 0; i < num4; i++)
								{
									ColumnInfo column = tableColumns.F(i);
									string alias = gWC.T(aliases, table, column.N(), cacheOptions.ffw, !cacheOptions.fft);
									string key = StringUtil2.TJ(table.d() + "[" + column.N() + "]");
									aliases.Qr(key, alias);
									columnsByAlias.Qr(alias, column);
									columnMapper.x(table.j(), table.q(), table.K(), column.N());
									columnMapper.N(table.j(), table.q(), table.K(), column.N(), alias);
								}
								num3++;
							}
							columnMapper.Wf(cacheCommand);
							PgO ordering = new PgO();
							ordering.j(1);
							ordering.Wf(cacheCommand);
							cacheQuery.j(this.W);
							cacheQuery.Sr(cacheCommand);
							cacheQuery.M(1);
							cacheQuery.kG();
							cacheQuery.O(this.eku.nQ(false));
							IQueryResult cachedResult = cacheQuery.SH(this.ekt);
							ColumnInfo[] array = cachedResult.GetRows();
							ColumnInfo[] array2 = new ColumnInfo[array.Length];
							NativeCommand resolved = this.E;
							bool flag15 = this.E.O() != null && this.E.O().d();
							if (flag15)
							{
								resolved = gEH.c(this.E, this);
							}
							ExpressionList<ColumnExpression> selectColumns = resolved.e().Cv();
							// Result columns are matched to the select list of E, or its gEH
							// rewrite, by position, and to source columns by alias. The label
							// comes from V() when CG() is true, else from s().
							for (int j = 0; j < array.Length; j++)
							{
								ColumnExpression selectColumn = selectColumns.T(j);
								ColumnInfo cachedColumn = array[j];
								ColumnInfo sourceColumn = columnsByAlias.x(cachedColumn.N());
								// Without an alias match, the column keeps the cached column's
								// info. With a match, the second name is taken from
								// selectColumn.Cn() when present, else from sourceColumn.O().
								bool flag16 = sourceColumn == null;
								if (flag16)
								{
									string text3 = selectColumn.CG() ? selectColumn.V() : selectColumn.s();
									array2[j] = ColumnInfoCopy.T(j, null, null, selectColumn.s(), text3, cachedColumn);
								}
								else
								{
									string text3 = selectColumn.CG() ? selectColumn.V() : selectColumn.s();
									string u = (selectColumn.Cn() == null) ? sourceColumn.O() : selectColumn.Cn().w();
									array2[j] = ColumnInfoCopy.T(j, sourceColumn.O(), u, selectColumn.s(), text3, sourceColumn);
								}
							}
							result = new nln(this.eku, cachedResult, array2);
							return result;
						}
					}
					result = this.BuildResult();
				}
			}
			return result;
		}
		public override void SetContext(NativeCommand a)
		{
			base.SetContext(a);
		}
		private void CacheTable(Expr a)
		{
			// Builds a statement for one table through nBY and the default dialect, then runs it
			// through nHI on W with empty parameters. q.ffx is set only when W.V finds nothing for
			// the table. CacheTolerance defaults to 600, and a blank q.A or q.l is filled from
			// eku.Wn().
			SqlDialect dialect = SqlDialect.N();
			nBY cacheStatement = new nBY((MetadataReader)null);
			cacheStatement.Gi(a);
			dialect.c(cacheStatement);
			nHI cacheQuery = new nHI(false);
			cacheQuery.j(W);
			cacheQuery.Sr(NativeCommand.M(dialect.a()));
			cacheQuery.M(1);
			cacheQuery.kG();
			Pna[] array = W.V(a.j(), a.q(), a.K());
			bool flag = array.Length != 0 || cacheQuery.q == null;
			if (!flag)
			{
				cacheQuery.q.ffx = true;
			}
			cacheQuery.ewn = this.eku.vC("CacheTolerance", 600);
			flag = (cacheQuery.q == null || !StringUtil2.TU(cacheQuery.q.A));
			if (!flag)
			{
				cacheQuery.q.A = this.eku.Wn().R();
			}
			flag = (cacheQuery.q == null || !StringUtil2.TU(cacheQuery.q.l));
			if (!flag)
			{
				cacheQuery.q.l = this.eku.Wn().M();
			}
			cacheQuery.SH(new CommandParameters());
		}
		protected internal NativeCommand GetContext()
		{
			NativeCommand result = this.ResolveContext(null);
			return result;
		}
		protected internal NativeCommand ResolveContext(string a)
		{
			// Sm() is called before E is read. When E's source reports d(), gEH.c produces the
			// command used in place of E.
			this.Sm();
			NativeCommand command = this.E;
			bool flag = this.E.O() != null && this.E.O().d();
			if (flag)
			{
				command = gEH.c(this.E, this);
			}
			NativeCommand result = command;
			return result;
		}
		private IQueryResult ExecuteStoredProcedure()
		{
			ChildrenNode source;
			ExpressionList<ColumnExpression> columns;
			IndexList procedureColumns;
			IQueryResult result;
			// i is set from the first argument of an ExecSp table function, and an empty argument
			// list throws. Columns are then built from the procedure's metadata.
			if (this.E.O() != null)
			{
				source = this.E.O();
				Expr function = source.CX();
				if (function != null && function.jq() && StringUtil2.pk("ExecSp", function.K()))
				{
					ExpressionList<SqlExpression> parameters = function.I().T();
					if (parameters == null || parameters.K() <= 0)
					{
						throw nnn.N("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
					}
					this.i = nDB.p(parameters.T(0));
				}
			}
			source = this.E.O();
			columns = source.Cv();
			procedureColumns = this.BuildProcedureColumns(columns);
			result = new nHm(this.W, null).p(procedureColumns, null, this.i);
			return result;
		}
		private IndexList BuildProcedureColumns(ExpressionList<ColumnExpression> a)
		{
			// Looks up the procedure named by i's three parts on W. A star column adds every
			// parameter whose w() is 6 with consecutive indexes, so w() values 1, 6, 6 give
			// indexes 0 and 1. A named column takes the first such parameter whose Y() matches and
			// uses that parameter's position as its index. A name with no match throws "does not
			// exist".
			nDR procedure = this.W.F(this.i.j(), this.i.q(), this.i.K());
			IndexList list = new IndexList();
			ExpressionCursor<ColumnExpression> cursor = a.q();
			try
			{
				while (cursor.MoveNext())
				{
					ColumnExpression current = cursor.Current;
					bool flag = current is StarColumn;
					if (flag)
					{
						int num = 0;
						PnH[] array = procedure.w();
						for (int i = 0; i < array.Length; i++)
						{
							PnH parameter = array[i];
							bool flag2 = parameter.w() == 6;
							if (flag2)
							{
								list.c(new ColumnInfoCopy(num++, parameter.I(), parameter.M(), parameter.q(), parameter.q(), parameter.Y(), parameter.Y(), parameter.p(), 0, parameter.F(), parameter.U(), parameter.O(), false, false, false, true, true, false, false, null, null, null));
							}
						}
					}
					else
					{
						string text = current.s();
						string text2 = current.CG() ? current.V() : current.s();
						bool flag3 = false;
						for (int j = 0; j < procedure.h(); j++)
						{
							PnH parameter2 = procedure.F(j);
							bool flag4 = parameter2.w() != 6 || !StringUtil2.pk(parameter2.Y(), text);
							if (!flag4)
							{
								list.c(new ColumnInfoCopy(j, parameter2.I(), parameter2.M(), parameter2.q(), parameter2.q(), text, text2, parameter2.p(), 0, parameter2.F(), parameter2.U(), parameter2.O(), false, false, false, true, true, false, false, null, null, null));
								flag3 = true;
								break;
							}
						}
						bool flag5 = !flag3;
						if (flag5)
						{
							throw nnn.N("", "The column [{0}] does not exist.", new object[]
							{
								text
							});
						}
					}
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable)cursor).Dispose();
				}
			}
			return list;
		}
		private static bool ContainsFunctionSource(ChildrenNode a)
		{
			bool result;
			// Follows jl() functions down through function.O() until it reaches a jq() function
			// (true) or a missing source or function (false).
			if (a != null)
			{
				Expr function = a.CX();
				if (function != null)
				{
					if (function.jl())
					{
						result = CachedQueryBase.ContainsFunctionSource(function.O());
						return result;
					}
					if (function.jq())
					{
						result = true;
						return result;
					}
				}
			}
			result = false;
			return result;
		}
		private static bool HasFunctionSource(NativeCommand a)
		{
			ChildrenNode source;
			bool result;
			// Looks only at the immediate function of the source, unlike ContainsFunctionSource.
			if (a.O() != null)
			{
				source = a.O();
				Expr function = source.CX();
				if (function != null && function.jq())
				{
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
		/// <summary>
		/// Stays 0 until Configure or SetCacheMode sets it. BuildQuery treats only 2 as autocache.
		/// </summary>
		protected internal int CacheMode = 0;

		/// <summary>
		/// Walks a command through TableRewriter and sets matched when any table's q() matches
		/// schemaName under StringUtil2.pk. Each table is passed on to the base MatchTable as it
		/// came in.
		/// </summary>
		internal sealed class CacheTableTracker : TableRewriter
		{
			private bool matched;
			private string schemaName;
			public CacheTableTracker(string a)
			{
				this.schemaName = a;
				this.matched = false;
			}
			public bool HasMatched()
			{
				return this.matched;
			}
			protected override Expr MatchTable(Expr a)
			{
				bool flag = StringUtil2.pk(a.q(), this.schemaName);
				if (flag)
				{
					this.matched = true;
				}
				return base.MatchTable(a);
			}
		}
	}
}

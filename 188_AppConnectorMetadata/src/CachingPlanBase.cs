/*
 * Builds query plans that can be answered through a cache step, choosing one of several routes
 * each time BuildCommand runs. ResolveProvider must run first: while Stage is still 0 it sets
 * Stage, which BuildCommand reads later. BuildCommand tries the routes in this order: the bypass
 * chosen by se.g(bbg), table-valued functions, the K route, the empty-name case, then the cache
 * route, and finally the subclass BuildPlan. The cache route refreshes the referenced tables,
 * rewrites column references to aliases, queries through bbd and maps the columns back by
 * position.
 */
namespace App.Connector.Metadata
{
	internal abstract class CachingPlanBase : PlanBase
	{
		/// <summary>
		/// Holds 0 until ResolveProvider decides; 2 enables the cache route in BuildCommand, 1 does
		/// not. A non-zero value set through SetStage beforehand is kept.
		/// </summary>
		protected internal int Stage = 0;

		public void SetStage(int stage)
		{
			Stage = stage;
		}

		protected internal abstract IPlanResult BuildPlan();

		protected internal override void ValidateCacheSettings()
		{
			// The checks apply only when Se() has the 2 bit set. Then bbd must be non-null,
			// otherwise YH.g(240) is thrown, and bbd.A() must hold, otherwise YH.g(201) is thrown.
			bool ok = (Se() & 2) <= 0;
			if (!ok)
			{
				ok = !(bbd == null);
				if (!ok)
				{
					throw YH.g(240);
				}
				ok = bbd.A();
				if (!ok)
				{
					throw YH.g(201);
				}
			}
		}

		protected internal override void PrepareExecution()
		{
			xA();
		}

		protected internal override void ResolveProvider()
		{
			bool skip = !(Stage == 0);
			if (!skip)
			{
				// For example, Rk() null with autocache true gives Stage 2. A non-null Rk() or
				// autocache false gives Stage 1.
				skip = base.C.Rk() != null || !this.W.xM("autocache", false);
				if (!skip)
				{
					Stage = 2;
				}
				else
				{
					Stage = 1;
				}
			}
			skip = base.C.W() == null || base.C.W().VP() == null;
			if (!skip)
			{
				eFW.y(base.C.W().VP());
			}
			skip = n.c();
			if (!skip)
			{
				base.ResolveProvider();
			}
		}

		protected internal override IPlanResult BuildCommand()
		{
			// NeedsRebind in CachedQueryPlan can set bbg to 2 before this call. When bypassing,
			// the route returns inside this block unless ConnectionFlag.P is on, in which case
			// control falls through to the routes below.
			bool bypassCache = se.g(bbg);
			if (bypassCache)
			{
				bool flag = IsTableValuedFunction(base.C);
				if (flag)
				{
					return BuildExecSpPlan();
				}
				bool flag2 = !this.W.qx(ConnectionFlag.P, false);
				if (flag2)
				{
					// An empty W().g() name is accepted only when every selected column passes
					// euR.el, and the first failing column throws. Otherwise the method returns an
					// elV statement over an empty, column-less result, with ConnectionFlag.f set
					// to "Disable".
					bool flag3 = base.C.W() != null && base.C.W().g().Equals("");
					if (flag3)
					{
						ItemList<ColumnDef> columns = base.C.W().VP();
						ItemEnumerator<ColumnDef> enumerator = columns.N();
						try
						{
							while (enumerator.MoveNext())
							{
								ColumnDef current = enumerator.Current;
								bool flag4 = !euR.el(current);
								if (flag4)
								{
									throw LicenseErrors.A("Core", LicenseErrors.g("The table name is not specified.", new object[0]), new object[0]);
								}
							}
						}
						finally
						{
							bool flag5 = enumerator != null;
							if (flag5)
							{
								((System.IDisposable)enumerator).Dispose();
							}
						}
						IPlanResult emptyResult = new PlanFactory(this.W, null).X(new ResultColumn[0], new xoV<BatchRequest>()).X();
						Ij options = new Ij(this.W, null, null, new ResultColumn[0]);
						options.c(ConnectionFlag.f, "Disable");
						elV statement = new elV(this.W, base.C.X(), emptyResult);
						statement.Q(new cz(emptyResult.Ha()));
						statement.m(options);
						statement.L(false);
						statement.y();
						return statement;
					}
					// Each source column is bound through eQu into the collector, and the
					// collected result becomes a PlanFactory plan under bbh.
					TableSource source = this.GetSource();
					exP collector = new exP(this.W.qx(ConnectionFlag.q, false));
					collector.y(source.X().Vw());
					ItemList<ColumnDef> sourceColumns = source.X().VP();
					eQu binder = new eQu(this.W, source.X());
					for (int i = 0; i < sourceColumns.p(); i++)
					{
						binder.b(sourceColumns.y(i), collector);
					}
					return new PlanFactory(this.W, null).v(collector.y(), null, this.bbh);
				}
			}
			IPlanResult result;
			bool flag6 = IsTableValuedFunction(base.C);
			if (flag6)
			{
				// On every call, Y is replaced by a fresh IY over bbd for the function source.
				DataStage stage = new eQj(this.bbd, null);
				this.Y = new IY(this.bbd, new SourceSpec(base.C, J(), null, null));
				result = stage.xC(this.Y, this.bbc, r());
			}
			else
			{
				bool k = this.K;
				if (k)
				{
					TableSource source = this.GetSource();
					ell authorizer = new ell(this.W, source.X(), new ResultList<AuthParameters>());
					authorizer.ux(this.bbi);
					result = new PlanFactory(this.W, authorizer).b(new uc(), source.X(), true).X();
				}
				else
				{
					// This is the same condition under which ShouldUseCache returns false; here
					// the source goes straight to ResultStage.
					bool flag7 = !n.c() && !this.W.qx(ConnectionFlag.k, false) && base.C.W() != null && base.C.W().g().Equals("");
					if (flag7)
					{
						result = new ResultStage(this.W, null).i(base.C);
					}
					else
					{
						// bypassCache can still be true here when ConnectionFlag.P is on, so the
						// explicit check sends that case to BuildPlan.
						bool flag8 = !bypassCache && this.Stage == 2;
						if (flag8)
						{
							ItemList<TableName> tables = euR.W(base.C.X());
							this.RefreshCache(tables);
							ox cacheQuery = new ox();
							TableSource cacheSource = TableSource.v(base.C.k());
							ePQ naming = ePQ.v(this.W.Cn(), null, null);
							int tableCount = tables.p();
							LookupMap<string, string> aliases = new LookupMap<string, string>();
							LookupMap<string, ResultColumn> aliasedColumns = new LookupMap<string, ResultColumn>();
							eFs rewriter = new eFs();
							for (int i = 0; i < tableCount; i++)
							{
								TableName table = tables.y(i);
								ColumnSet tableColumns = ConnectionValidator.i(this.W, table.h(), table.v(), table.J());
								int columnCount = tableColumns.b();
								for (int j = 0; j < columnCount; j++)
								{
									ResultColumn column = tableColumns.m(j);
									// For example, table W() "orders" and column "id" store the
									// alias under Hi("orders[id]"). The alias also maps back to
									// the column, and the rewriter records both the reference and
									// its alias.
									string alias = oH.k(aliases, table, column.r(), naming.x, !naming.B);
									string key = StringHelper.Hi(string.Concat(table.W(), "[", column.r(), "]"));
									aliases.g(key, alias);
									aliasedColumns.g(alias, column);
									rewriter.A(table.h(), table.v(), table.J(), column.r());
									rewriter.I(table.h(), table.v(), table.J(), column.r(), alias);
								}
							}
							// The rewriter, then eFo with c(1), act on cacheSource in place before
							// cacheQuery receives it.
							rewriter.i(cacheSource);
							eFo resolver = new eFo();
							resolver.c(1);
							resolver.i(cacheSource);
							cacheQuery.v(this.bbd);
							cacheQuery.HP(cacheSource);
							cacheQuery.O(1);
							cacheQuery.Sj();
							cacheQuery.A(this.W.Cu(false));
							IPlanResult cachedResult = cacheQuery.Hf(this.bbc);
							ResultColumn[] cachedColumns = cachedResult.Ha();
							ResultColumn[] mappedColumns = new ResultColumn[cachedColumns.Length];
							TableSource source = base.C;
							bool flag9 = base.C.W() != null && base.C.W().b();
							if (flag9)
							{
								source = Fn.W(base.C, this);
							}
							ItemList<ColumnDef> selected = source.X().VP();
							// Cached and selected columns are paired by the same index i. A cached
							// name found in aliasedColumns restores the original column and base
							// name; an unknown name keeps the cached column.
							for (int i = 0; i < cachedColumns.Length; i++)
							{
								ColumnDef selectedColumn = selected.y(i);
								ResultColumn cachedColumn = cachedColumns[i];
								ResultColumn originalColumn = aliasedColumns.c(cachedColumn.r());
								bool flag10 = originalColumn == null;
								if (flag10)
								{
									string label = selectedColumn.Ka() ? selectedColumn.O() : selectedColumn.s();
									mappedColumns[i] = ColumnMapping.V(i, null, null, selectedColumn.s(), label, cachedColumn);
								}
								else
								{
									string label = selectedColumn.Ka() ? selectedColumn.O() : selectedColumn.s();
									string baseName = (selectedColumn.Kq() == null) ? originalColumn.r() : selectedColumn.Kq().N();
									mappedColumns[i] = ColumnMapping.V(i, originalColumn.J(), baseName, selectedColumn.s(), label, originalColumn);
								}
							}
							result = new eln(this.W, cachedResult, mappedColumns);
						}
						else
						{
							result = this.BuildPlan();
						}
					}
				}
			}
			return result;
		}

		public override void BindSource(TableSource source)
		{
			base.BindSource(source);
		}

		/// <summary>
		/// Runs a single statement over all the given tables against bbd, with CacheTolerance
		/// defaulting to 600. Empty a.k and a.buf values are filled from Co() before the statement
		/// runs with an empty parameter list.
		/// </summary>
		private void RefreshCache(ItemList<TableName> tables)
		{
			ProviderFactory factory = ProviderFactory.W();
			eHW tableList = new eHW(null);
			tableList.r(tables);
			factory.O(tableList);
			exz cacheStatement = new exz(false);
			cacheStatement.v(this.bbd);
			cacheStatement.HP(TableSource.v(factory.m()));
			cacheStatement.O(1);
			cacheStatement.Sj();
			cacheStatement.w = this.W.xB("CacheTolerance", 600);
			bool flag = cacheStatement.a != null && StringHelper.Ov(cacheStatement.a.k);
			if (flag)
			{
				cacheStatement.a.k = this.W.Co().Q();
			}
			bool flag2 = cacheStatement.a != null && StringHelper.Ov(cacheStatement.a.buf);
			if (flag2)
			{
				cacheStatement.a.buf = this.W.Co().F();
			}
			cacheStatement.Hf(new ParameterList());
		}

		protected internal TableSource GetSource()
		{
			return this.GetSource(null);
		}

		/// <summary>
		/// SP() always runs first. The result is Fn.W's rewrite when W().b() holds, otherwise the
		/// current source.
		/// </summary>
		protected internal TableSource GetSource(string name)
		{
			this.SP();
			TableSource result = base.C;
			bool flag = base.C.W() != null && base.C.W().b();
			if (flag)
			{
				result = Fn.W(base.C, this);
			}
			return result;
		}

		/// <summary>
		/// Only reached when IsTableValuedFunction is true, so W() is non-null. For a function
		/// named ExecSp (compared with StringHelper.YU), bbh comes from the first argument, and
		/// having no arguments throws; for other functions bbh keeps its value.
		/// </summary>
		private IPlanResult BuildExecSpPlan()
		{
			bool flag = base.C.W() != null;
			if (flag)
			{
				TableReference reference = base.C.W();
				TableName function = reference.Vf();
				bool flag2 = function != null && function.vJ();
				if (flag2)
				{
					bool flag3 = StringHelper.YU("ExecSp", function.J());
					if (flag3)
					{
						ItemList<enF> arguments = function.d().E();
						bool flag4 = arguments != null && arguments.p() > 0;
						if (flag4)
						{
							this.bbh = eQP.s(arguments.y(0));
						}
						else
						{
							throw LicenseErrors.A("ExecSP", "There is no parameters specified in the ExecSP TableValueFunction.", new object[0]);
						}
					}
				}
			}
			TableReference target = base.C.W();
			ItemList<ColumnDef> columns = target.VP();
			ColumnSet mapped = this.MapProcedureColumns(columns);
			return new PlanFactory(this.bbd, null).v(mapped, null, this.bbh);
		}

		/// <summary>
		/// Each named column maps to the first bbh column whose U() is 6 and whose name matches by
		/// YU; a column with no match throws. A euY column expands to every U()==6 column in table
		/// order, numbered from 0, while named matches keep the table index i.
		/// </summary>
		private ColumnSet MapProcedureColumns(ItemList<ColumnDef> columns)
		{
			SourceTableInfo table = this.bbd.r(this.bbh.h(), this.bbh.v(), this.bbh.J());
			ColumnSet mapped = new ColumnSet();
			ItemEnumerator<ColumnDef> enumerator = columns.N();
			bool flag3;
			try
			{
				while (enumerator.MoveNext())
				{
					ColumnDef current = enumerator.Current;
					bool flag2 = !(current is euY);
					if (flag2)
					{
						bool found = false;
						string name = current.s();
						string label = current.Ka() ? current.O() : current.s();
						for (int i = 0; i < table.b(); i++)
						{
							SourceColumn column = table.m(i);
							flag3 = (column.U() != 6 || !StringHelper.YU(column.v(), name));
							if (!flag3)
							{
								mapped.r(new ColumnMapping(i, column.X(), column.r(), column.A(), column.A(), name, label, column.L(), 0, column.i(), column.s(), column.z(), false, false, false, true, true, false, false, null, null, null));
								found = true;
								break;
							}
						}
						flag3 = !found;
						if (flag3)
						{
							throw LicenseErrors.A("", "The column [{0}] does not exist.", new object[]
							{
								name
							});
						}
					}
					else
					{
						SourceColumn[] allColumns = table.y();
						int num = 0;
						for (int j = 0; j < allColumns.Length; j++)
						{
							SourceColumn column = allColumns[j];
							flag3 = (column.U() == 6);
							if (flag3)
							{
								mapped.r(new ColumnMapping(num++, column.X(), column.r(), column.A(), column.A(), column.v(), column.v(), column.L(), 0, column.i(), column.s(), column.z(), false, false, false, true, true, false, false, null, null, null));
							}
						}
					}
				}
			}
			finally
			{
				flag3 = (enumerator != null);
				if (flag3)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			return mapped;
		}

		/// <summary>
		/// Returns true only when W() is non-null and has a Vf() for which vJ() holds.
		/// </summary>
		private static bool IsTableValuedFunction(TableSource source)
		{
			bool flag = source.W() != null;
			bool result;
			if (flag)
			{
				TableReference reference = source.W();
				TableName function = reference.Vf();
				bool flag2 = function != null && function.vJ();
				if (flag2)
				{
					result = true;
					return result;
				}
			}
			result = false;
			return result;
		}
	}
}

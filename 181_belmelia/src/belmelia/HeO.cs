/*
 * Produces the result for a query statement held in t, an Hzr, along several paths. dP settles
 * cacheMode first. dO then picks one path: describe-only handling, a table-valued-function
 * provider, the O path, the subclass's dm(), or an auto-cache path. The auto-cache path caches
 * every table the query reads through CacheTable. It then renames columns in t.PW() to cache
 * column names, runs that through HxJ, and maps the result columns back to select-list names and
 * source types. cav is set by ExecuteStoredProcedure and read by the later result builders.
 */
using System;
namespace belmelia
{
	internal abstract class HeO : HxS
	{
		/// <summary>
		/// 0 means undecided, and dP replaces it with 1 or 2. Setting it through r beforehand skips
		/// that choice. dO takes the cache path only when it is 2.
		/// </summary>
		protected internal int cacheMode = 0;

		protected internal abstract We dm();

		public void r(int mode)
		{
			this.cacheMode = mode;
		}

		protected internal override void dv()
		{
			// Checks run only when bit 2 of dg() is set. Then caq must be non-null and caq.F()
			// true, or errors 240 and 201 are thrown.
			bool flag = (this.dg() & 2) <= 0;
			if (!flag)
			{
				flag = (this.caq == null);
				if (flag)
				{
					throw ep.D(240);
				}
				flag = !this.caq.F();
				if (flag)
				{
					throw ep.D(201);
				}
			}
		}

		protected internal override void dE()
		{
			base.dE();
			bool flag = !this.caq.FT();
			if (flag)
			{
				this.Bm();
			}
			flag = this.R;
			if (flag)
			{
				// The SELECTINTO error fires only when t.o() equals vUl.Q and caq.qU(pY.r) is
				// false.
				flag = (this.t.o() != vUl.Q || this.caq.qU(pY.r));
				if (!flag)
				{
					throw this.k("SelectIntoStatement", "SELECTINTO");
				}
			}
		}

		protected internal override void dP()
		{
			// Example: cacheMode 0, t.aG() null and the "autocache" setting true (default false)
			// gives 2. A non-null aG() gives 1 even with autocache on.
			bool flag = this.cacheMode == 0;
			if (flag)
			{
				flag = (this.t.aG() != null || !this.car.TC("autocache", false));
				if (flag)
				{
					this.cacheMode = 1;
				}
				else
				{
					this.cacheMode = 2;
				}
			}
			flag = (this.t.i() != null && this.t.i().Pg() != null);
			if (flag)
			{
				new HNU().Ig(this.t);
			}
			// base.dP is skipped whenever cay.o() is true.
			flag = !this.cay.o();
			if (flag)
			{
				base.dP();
			}
		}

		protected internal override We dO()
		{
			bool describeOnly = YH.c(this.m);
			if (describeOnly)
			{
				if (HeO.IsProcedureSource(this.t.i()))
				{
					// Only an "ExecSp" source runs the procedure here. A null result falls through
					// to the later branches rather than returning.
					bool isExecSp = this.t.i() != null && this.t.i().PN() != null && rH.Dm("ExecSp", this.t.i().PN().M());
					if (isExecSp)
					{
						We procedureResult = this.ExecuteStoredProcedure();
						if (procedureResult != null)
						{
							return procedureResult;
						}
					}
				}
				else if (!this.car.TI(vvW.ExecuteForMetadata, false))
				{
					if (this.t.i() != null && this.t.i().Y().Equals(""))
					{
						// In this branch every select column must pass vUI.Hr. Otherwise the
						// table-name error is thrown, and if none fails an empty, column-less
						// result with paging disabled is returned.
						Hpd<HYY> selectedColumns = this.t.i().Pg();
						using (HpO<HYY> enumerator = selectedColumns.M())
						{
							while (enumerator.MoveNext())
							{
								HYY column = enumerator.Current;
								if (!vUI.Hr(column))
								{
									throw GT.k("Core", GT.q("The table name is not specified.", new object[0]), new object[0]);
								}
							}
						}
						We emptyResult = new HOK(this.car, null).j(new vvU[0], new QOK<QON>()).s();
						GQ options = new GQ(this.car, null, new vvU[0]);
						options.t(vvW.Paging, "Disable");
						HOc resultSet = new HOc(this.car, this.t.s(), emptyResult);
						resultSet.r(new HAr(emptyResult.IK()));
						resultSet.M(options);
						resultSet.c(false);
						resultSet.SW();
						return resultSet;
					}
					Hzr query = this.t;
					// Each select column is resolved into the collector. The first error the
					// collector records stops the loop and is thrown. IgnoreUnknownColumns is
					// passed to the collector.
					HFv columnCollector = new HFv(this.car.TI(vvW.IgnoreUnknownColumns, false));
					columnCollector.X(query.s().Pd());
					columnCollector.F(this.caq.xV());
					Hpd<HYY> columns = query.s().Pg();
					HBH resolver = j(this.car, query.s());
					for (int i = 0; i < columns.r(); i++)
					{
						resolver.A(columns.o(i), columnCollector);
						if (columnCollector.F() != null)
						{
							throw columnCollector.F();
						}
					}
					// Without cav the result is built from caq and the collected columns; with cav
					// it goes through car and t.
					if (this.cav == null)
					{
						return new HOK(this.caq, null).j(columnCollector.X().q(), new QOK<QON>()).s();
					}
					return new HOK(this.car, null).p(this.t, columnCollector.X(), null, this.cav);
				}
			}
			if (!this.cay.o() && HeO.IsTableFunctionQuery(this.t))
			{
				rY provider = new HBM(this.caq, this.car.aa());
				// The prepared request is kept in cas, which HeT.dm can reuse when the query text
				// matches.
				this.cas = provider.Tf(new vQN(this.t, this.F(), null, null));
				return provider.fv(this.cas, this.J, this.Y());
			}
			if (this.O)
			{
				Hzr resolvedQuery = this.i();
				HOS source = new HOS(this.car, resolvedQuery.s(), new HBv<QdM>());
				source.gR(this.caw);
				return new HOK(this.car, source).q(new cT(), resolvedQuery.s(), true).s();
			}
			// Falls back to "UserViews" when rH.Le holds for the configured UserViewsSchemaName.
			string userViewsSchema = this.caq.aI("UserViewsSchemaName");
			if (rH.Le(userViewsSchema))
			{
				userViewsSchema = "UserViews";
			}
			HeO.UserViewsSchemaFinder schemaFinder = new HeO.UserViewsSchemaFinder(userViewsSchema);
			schemaFinder.Ig(this.t);
			// Any table in that schema, describe-only mode, or a cacheMode other than 2 sends
			// execution to the subclass's dm().
			if (describeOnly || schemaFinder.k() || this.cacheMode != 2)
			{
				return this.dm();
			}
			Hpd<HzG> tables = vUI.HQ(this.t.s());
			try
			{
				// Every table is cached before the query is rewritten. Any failure is rethrown
				// with rH.sF of the exception in the message.
				for (int i = 0; i < tables.r(); i++)
				{
					this.CacheTable(tables.o(i));
				}
			}
			catch (Exception exception)
			{
				throw GT.b("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", exception, new object[]
				{
					rH.sF(exception)
				});
			}
			HxJ cacheQuery = new HxJ();
			Hzr cachedQuery = (Hzr)this.t.PW();
			vBv naming = vBv.A(this.car.aN(), null, null);
			int tableCount = tables.r();
			vJd<string, string> cacheColumnNames = new vJd<string, string>();
			vJd<string, vvU> sourceColumns = new vJd<string, vvU>();
			vHJ columnRenamer = new vHJ();
			for (int i = 0; i < tableCount; i++)
			{
				HzG table = tables.o(i);
				pd tableColumns = ez.j(this.car, table.s(), table.j(), table.M());
				int columnCount = tableColumns.h();
				for (int j = 0; j < columnCount; j++)
				{
					vvU column = ((FG<vvU>)tableColumns).i(j);
					// HxF.t receives the names assigned so far. The lookup key is rH.pQ applied
					// to, for example, "Orders[Id]" for table n() "Orders" and column "Id".
					// sourceColumns maps each cache name back to its source column for the type
					// mapping below.
					string cacheName = HxF.t(cacheColumnNames, table, column.w(), naming.ckh, !naming.ckc);
					string key = rH.pQ(table.n() + "[" + column.w() + "]");
					cacheColumnNames.k(key, cacheName);
					sourceColumns.k(cacheName, column);
					columnRenamer.q(table.s(), table.j(), table.M(), column.w());
					columnRenamer.D(table.s(), table.j(), table.M(), column.w(), cacheName);
				}
			}
			columnRenamer.Ig(cachedQuery);
			vHc cacheRewriter = new vHc();
			// The renamer and the mode-1 rewriter both edit cachedQuery before it is handed to
			// HxJ.
			cacheRewriter.A(1);
			cacheRewriter.Ig(cachedQuery);
			cacheQuery.w(this.caq);
			cacheQuery.Sm(cachedQuery);
			cacheQuery.F(1);
			cacheQuery.dN();
			// caq is set on cacheQuery before dN and replaced with car.ag(false) afterwards, and
			// that order is kept.
			cacheQuery.w(this.car.ag(false));
			We cacheResult = cacheQuery.SB(this.J);
			vvU[] resultColumns = cacheResult.IK();
			vvU[] mappedColumns = new vvU[resultColumns.Length];
			Hzr originalQuery = this.t;
			if (this.t.i() != null && this.t.i().k())
			{
				// The select list comes from the same Fv.k form that k() uses, so index i lines up
				// with result column i.
				originalQuery = Fv.k(this.t, this);
			}
			Hpd<HYY> selectColumns = originalQuery.s().Pg();
			for (int i = 0; i < resultColumns.Length; i++)
			{
				HYY selectColumn = selectColumns.o(i);
				vvU resultColumn = resultColumns[i];
				vvU sourceColumn = sourceColumns.b(resultColumn.w());
				// A result column not found by cache name keeps its own metadata. Otherwise the
				// source column's type is used, with the select column's PR() type as the declared
				// type when present. The display name is u() when Y() is true, else c().
				if (sourceColumn == null)
				{
					string name = selectColumn.Y() ? selectColumn.u() : selectColumn.c();
					mappedColumns[i] = vQU.H(i, null, null, selectColumn.c(), name, resultColumn);
				}
				else
				{
					string name = selectColumn.Y() ? selectColumn.u() : selectColumn.c();
					string dataType = (selectColumn.PR() == null) ? sourceColumn.i() : selectColumn.PR().i();
					mappedColumns[i] = vQU.H(i, sourceColumn.i(), dataType, selectColumn.c(), name, sourceColumn);
				}
			}
			return new HOe(this.car, cacheResult, mappedColumns);
		}

		public override void Sl(Hzr query)
		{
			base.Sl(query);
		}

		private void CacheTable(HzG table)
		{
			// Builds a one-table statement for the given table and runs it through HFQ. When caq.F
			// reports no key columns for the table, T.cki is set. CacheTolerance defaults to 600.
			// T.s and T.L are filled from car.aU() when rH.Le holds for them.
			HYz statement = HYz.j();
			HzS source = new HzS(null);
			source.dW(table);
			statement.o(source);
			HFQ cacheStatement = new HFQ(false);
			cacheStatement.w(this.caq);
			cacheStatement.Sm(Hzr.i(statement.r()));
			cacheStatement.F(1);
			cacheStatement.dN();
			vQd[] keyColumns = this.caq.F(table.s(), table.j(), table.M());
			bool flag = keyColumns.Length != 0 || cacheStatement.T == null;
			if (!flag)
			{
				cacheStatement.T.cki = true;
			}
			cacheStatement.cdb = this.car.Tf("CacheTolerance", 600);
			flag = (cacheStatement.T != null && rH.Le(cacheStatement.T.s));
			if (flag)
			{
				cacheStatement.T.s = this.car.aU().o();
			}
			flag = (cacheStatement.T != null && rH.Le(cacheStatement.T.L));
			if (flag)
			{
				cacheStatement.T.L = this.car.aU().Z();
			}
			cacheStatement.SB(new vQO());
		}

		protected internal Hzr i()
		{
			Hzr query = this.k(null);
			return query;
		}

		protected internal Hzr k(string name)
		{
			// dB runs before t is read. When the source's k() is true, the Fv.k form is returned
			// instead of t.
			this.dB();
			Hzr query = this.t;
			bool flag = this.t.i() != null && this.t.i().k();
			if (flag)
			{
				query = Fv.k(this.t, this);
			}
			Hzr result = query;
			return result;
		}

		private We ExecuteStoredProcedure()
		{
			bool flag = this.t.i() != null;
			if (flag)
			{
				Hzl source = this.t.i();
				HzG table = source.PN();
				bool flag2 = table != null && table.sa();
				if (flag2)
				{
					// For an sa() source table named "ExecSp", its first parameter, converted by
					// HBN.c, becomes cav. No parameters throws. HBN.w is called with whatever cav
					// holds.
					bool flag3 = rH.Dm("ExecSp", table.M());
					if (flag3)
					{
						Hpd<HYF> parameters = table.w().j();
						bool flag4 = parameters != null && parameters.r() > 0;
						if (flag4)
						{
							this.cav = HBN.c(parameters.o(0));
						}
						else
						{
							throw GT.k("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[0]);
						}
					}
				}
			}
			return HBN.w(this.caq, this.t, this.cav);
		}

		private static bool IsProcedureSource(Hzl source)
		{
			bool flag = source == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				HzG table = source.PN();
				bool flag2 = table == null;
				if (flag2)
				{
					result = false;
				}
				else
				{
					// si() tables are followed recursively through Y() until a table without si();
					// that table's sa() is the answer.
					bool flag3 = table.si();
					if (flag3)
					{
						result = HeO.IsProcedureSource(table.Y());
					}
					else
					{
						result = table.sa();
					}
				}
			}
			return result;
		}

		private static bool IsTableFunctionQuery(Hzr query)
		{
			return query.i() != null && query.i().PN() != null && query.i().PN().sa();
		}

		/// <summary>
		/// Visitor that records whether any visited table's schema j() matches schemaName through
		/// rH.Dm. Once found, it stays true. Each table is still passed to base.IN unchanged.
		/// </summary>
		internal sealed class UserViewsSchemaFinder : WU
		{
			public UserViewsSchemaFinder(string schemaName)
			{
				this.schemaName = schemaName;
				this.found = false;
			}

			public bool k()
			{
				return this.found;
			}

			protected override HzG IN(HzG table)
			{
				bool flag = rH.Dm(table.j(), this.schemaName);
				if (flag)
				{
					this.found = true;
				}
				return base.IN(table);
			}

			private bool found;

			private readonly string schemaName;
		}
	}
}

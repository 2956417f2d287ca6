/*
 * Rewrites queries and runs result sets for several kinds of table source. XPh turns APPLY chains
 * on a query's tables into joined derived tables, and XPD runs a two-part union by reading every
 * top row and then every bottom row. XPX and XPS supply union-specific answers to their base
 * classes. XPO and XPB turn each source row into one row per named value. XPC serves literal
 * VALUES lists row by row. XPr holds case-insensitive string helpers, and XPn, XPi and XPT add
 * counters, accumulators or buffered values to XnA.
 */
using System;
using System.Collections.Generic;
using dxg420r;
using dxg310r;
using dxB01;

namespace dxo220r
{
    /// <summary>
    /// Rewrites a query before the base handler runs it: OO replaces each table that carries an
    /// APPLY chain with joins to generated derived tables.
    /// </summary>
    internal sealed class XPh : XMA
    {
        public XPh(uA connection, Wu rules)
            : base(connection, rules)
        {
        }

		/// <summary>
		/// Always calls the base implementation with false, whatever flag the caller passed.
		/// </summary>
		protected override Xur Pr(XCv context, XYh statement, bool flag)
		{
			Xur result = base.Pr(context, statement, false);
			return result;
		}

		/// <summary>
		/// Recognises the derived tables that RewriteApply creates, because their name starts with
		/// the same prefix plus a counter. A null table or a table with a null name gives false.
		/// </summary>
		public static bool U(DPf table)
		{
			bool isDerived = table != null && table.i() != null && table.i().StartsWith("_ca1234567890");
			return isDerived;
		}

		/// <summary>
		/// Returns a rewritten copy of the connection's current query, or null when the query is
		/// not a DPM or when no table in it has anything to rewrite.
		/// </summary>
		protected override DPY OO(uA connection)
		{
            DPY query = connection.lV().p().Q();
			if (!(query is DPM))
			{
				return null;
			}
            DPf table = query.CB();
            HashSet<string> aliases = new HashSet<string>();
            XvG<string> tableNames = new XvG<string>();
            XvG<string[]> columnNames = new XvG<string[]>();
            // Works on the CA copy, so the rewrite is made on that copy and not on the object
            // taken from the connection.
            query = (DPY)query.CA();
            DPf rewritten = RewriteApply(table, query.CZ(), query.tP(), aliases, tableNames, columnNames);
			// Null means RewriteApply found no APPLY chain anywhere in the join tree, so the
			// caller keeps the query as it is.
			if (rewritten == null)
			{
				return null;
			}
			else
			{
				query.HP(rewritten);
				return query;
			}
        }

        /// <summary>
        /// Walks the joined tables of the query and replaces every table-valued
        /// function referenced in an APPLY clause with a derived table that calls it.
        /// </summary>
        private static DPf RewriteApply(DPf table, kB scope,
            DkX<DLn> parameters, HashSet<string> aliases, XvG<string> tableNames, XvG<string[]> columnNames)
        {
            // Each call records this table's name (T when Dz is true, i otherwise) and a "*"
            // column entry. The finally block calls p on both lists to balance these E calls, even
            // when an exception is thrown.
            tableNames.E(table.Dz() ? table.T() : table.i());
            XvG<string[]> names = columnNames;
            string[] allColumns = new string[] { "*" };
            names.E(allColumns);
            try
            {
				DMC join = table.M();
				if (join != null)
				{
					// Recurses down the joined tables first, so a rewrite deep in the join chain
					// is seen before this table is checked.
					DPf inner = RewriteApply(join.W(), scope, parameters, aliases, tableNames, columnNames);
					if (inner != null)
					{
						join = new DMC(join.d(), inner,  join.y(), join.p(), join.Q());
						// This table has no apply chain of its own, but a table further down
						// changed, so only the join is replaced and every other part of the table
						// is kept.
						if (!table.DE())
						{
							return new DPf(table.h(), table.X(), table.i(), table.T(), join, table.L(), table.W(), table.J(), table.DX(), null);
						}
					}
				}
				// Neither this table nor any joined table needs rewriting, so null reports that
				// nothing changed.
				if (!table.DE())
				{
					return null;
				}
				table = (DPf)table.CA();
               
                // Column arguments are qualified and missing output lists are filled in before the
                // chain is turned into derived tables.
                table = ExpandApplyChain(table, tableNames, columnNames);
				int derivedIndex = 1;
				XvG<Dkq> applies = new XvG<Dkq>();
				Dkq apply = table.DX();
				// Collects the linked applies by following F until it reaches null.
				while (apply != null)
				{
					applies.E(apply);
					apply = apply.F();
				}
				int applyCount = applies.c();
				while (applies.c() > 0)
				{
					apply = applies.p();
					DkX<Dkr> arguments = new DkX<Dkr>();
					DMD function = (DMD)apply.R().CA();
					string alias = apply.J();
					if (XPr.a(alias))
					{
						// An empty alias is only allowed when the chain holds a single apply. With
						// two or more applies, the alias is needed to qualify the output column
						// names.
						if (applyCount > 1)
						{
							throw new System.Exception("Table-valued function '" + function.d() + "' in CROSS APPLY clause requires an alias");
						}
					}
					else
					{
						// Aliases are stored in lower case, so entries that differ only in case
						// are added once.
						aliases.Add(alias.ToLower());
					}
					DkX<Dki> outputs = apply.y();
					string functionName;
					// A function with declared outputs is wrapped in XTf.e. Its arguments are
					// OUTPARNUM, one Pn per output holding the output name (prefixed with "alias."
					// when an alias exists), INPARNUM, copies of the original arguments and CA.
					// For example, alias t with outputs a and b gives P1="t.a" and P2="t.b".
					if (outputs.i() > 0)
					{
						arguments.Add(new DkW("OUTPARNUM", new DLn(new DLr(11, outputs.i(), null))));
						for (int index = 0; index < outputs.i(); index++)
						{
							Dki output = outputs.W(index);
							string outputName = XPr.a(alias) ? output.l : alias + "." + output.l;
							arguments.Add(new DkW("P" + (index + 1), new DLn(new DLr(DLi.String, outputName))));
						}
						arguments.Add(new DkW("INPARNUM", new DLn(new DLr(11, function.te().i(), null))));
						foreach (Dkr argument in function.te())
						{
							arguments.Add((Dkr)argument.CA());
						}
						// Generates the text of the apply alone, with no chained applies, and
						// passes it in the CA argument. If no text comes back, the rewrite stops
						// with the XTf.M message.
						Dkq call = new Dkq(apply.R(), apply.J(), apply.y(), null);
						string callText = Duq.K().JU(call);
						if (callText == null)
						{
							throw new System.Exception(XTf.M);
						}
						arguments.Add(new DkW("CA", new DLn(new DLr(DLi.String, callText))));
						functionName = XTf.e;
					}
					else
					{
						// A function with no outputs is passed whole as the single argument of
						// Xiu.T.
						arguments.Add(function);
						functionName = Xiu.T;
					}
					DMD wrapper = new DMD(functionName, function.o(), arguments);
					DkX<Dkn> selectList = new DkX<Dkn>();
					selectList.Add(wrapper);
					// Builds a derived query that selects only the wrapper call, from a
					// placeholder table named "#DUMMY" that takes the apply's alias, using the
					// outer scope and parameters.
					DPM derived = new XMY(new DPM(scope), false, false);
					derived.U(parameters);
					derived.GZ(selectList);
                    derived.HP(new DPf("#DUMMY", alias));
					// derivedIndex starts at 1 and grows after each use, so two applies give
					// derived tables named with the prefix plus 1 and plus 2. Each derived table
					// holds the join built so far, which chains the applies together.
					DPf derivedTable = new DPf(null, null, "_ca1234567890" + derivedIndex++, alias, join, null, derived as DPY, null, null, null);
					// The new derived table becomes the head of the join that the next derived
					// table, or the final table, links to.
					join = new DMC(DuO.de, derivedTable, null);
				}
				// The returned table keeps the original name and alias but has no apply chain. Its
				// applies now live in the join chain of derived tables.
				return new DPf(table.h(), table.X(), table.i(), table.T(), join);
			}
            finally
            {
                tableNames.p();
                columnNames.p();
            }
        }

		/// <summary>
		/// Qualifies the column arguments of every apply and fills in missing output lists. It
		/// returns the same table when no apply needed a change.
		/// </summary>
		private static DPf ExpandApplyChain(DPf table, XvG<string> tableNames, XvG<string[]> columnNames)
		{
			XvG<Dkq> applies = new XvG<Dkq>();
			Dkq apply = table.DX();
			// For each apply it records the function name (or the alias, when one is set) and its
			// output names. An apply later in the chain can therefore see these entries when its
			// own arguments are resolved.
			while (apply != null)
			{
				applies.E(apply);
				ResolveArguments(apply.R(), tableNames, columnNames);
				tableNames.E(XPr.a(apply.J()) ? apply.R().d() : apply.J());
				string[] outputNames = new string[apply.y().i()];
				for (int i = 0; i < apply.y().i(); i++)
				{
					Dki output = apply.y().W(i);
					outputNames[i] = output.l;
				}
				columnNames.E(outputNames);
				apply = apply.F();
			}
			bool rebuilt = false;
			Dkq chain = null;
			while (applies.c() > 0)
			{
				apply = applies.p();
				DkX<Dki> outputs = apply.y();
				// Once one apply has been rebuilt, every apply processed after it is rebuilt too.
				// Reusing an apply as it is would keep its old F link, and the rebuilt applies
				// would drop out of the chain.
				if (rebuilt || XPr.a(apply.J()) || outputs.i() == 0)
				{
					string alias = apply.J();
					// STRING_SPLIT (matched ignoring case) with no declared outputs gets one
					// output column named value, with f set to varchar and P set to 2000.
					if (outputs.i() == 0 && XPr.J(apply.R().d(), "STRING_SPLIT"))
					{
						Dki valueColumn = new Dki();
						valueColumn.l = "value";
						valueColumn.f = "varchar";
						valueColumn.P = "2000";
						outputs.Add(valueColumn);
					}
					chain = new Dkq(apply.R(), alias, outputs, chain);
					rebuilt = true;
				}
				else
				{
					chain = apply;
				}
				// Calls p on both lists once per apply, matching the E calls made for that apply
				// in the first loop.
				tableNames.p();
				columnNames.p();
			}
			DPf result = rebuilt ? new DPf(table.h(), table.X(), table.i(), table.T(), table.M(), table.L(), table.W(), table.J(), chain, null) : table;
			return result;
		}

		/// <summary>
		/// Updates the function's argument list in place, and recurses through ResolveArgument into
		/// nested function calls.
		/// </summary>
		private static void ResolveArguments(DMD function, XvG<string> tableNames, XvG<string[]> columnNames)
		{
			DkX<Dkr> arguments = function.te();
			for (int i = 0; i < arguments.i(); i++)
			{
				Dkr argument = arguments.W(i);
				Dkr resolved = ResolveArgument(argument, tableNames, columnNames);
				// Only a changed argument is replaced, by removing it and inserting the new one at
				// the same index, so the order of the arguments stays the same.
				if (argument != resolved)
				{
					arguments.RemoveAt(i);
					arguments.X(i, resolved);
				}
			}
		}

		/// <summary>
		/// Returns a DMS that has no tD owner as a new DMS owned by the table named by
		/// tableNames.J(0). Every other argument is returned unchanged.
		/// </summary>
		private static Dkr ResolveArgument(Dkr argument, XvG<string> tableNames, XvG<string[]> columnNames)
		{
			if (argument is DMD)
			{
				ResolveArguments((DMD)argument, tableNames, columnNames);
			}
			else if (argument is DLT)
			{
				// nothing to do
			}
			else if (argument is DMS)
			{
				DMS column = (DMS)argument;
				if (column.tD() == null)
				{
					// With more than one recorded table name, the bare column name is passed to
					// XMi.U before the column is qualified.
					if (tableNames.c() > 1)
					{
						XMi.U(column.d(), null);
					}
					DPf owner = new DPf(tableNames.J(0));
					column = new DMS(owner, column.d(), column.o(), column.tl(), column.tH());
					argument = column;
				}
			}
			return argument;
		}
    }

    /// <summary>
    /// Runs a union as two queries. Rows are read from the top result until it runs out, then from
    /// the bottom result. Bottom values are converted to the top column types, and rows can be
    /// deduplicated by hash.
    /// </summary>
    internal class XPD : XCX
    {
        private TG topResult;
		TG bottomResult;
        private DPY topQuery, bottomQuery;
        private HashSet<int> seenRows;
        private DAO[] topColumns, bottomColumns;
		private bool bottomOpen;
		private Av typeConverter;
        private bool bottomDeferred;
        private XiS queryParameters;
        private XiJ queryContext;
        private XTO<string, DCO<DAO>> columnMap = new XTO<string, DCO<DAO>>();

        internal XPD(iO owner, XCv context, DPL union, DuO joinType, XiT info)
            : base(owner, context, union.U().CB(), joinType, info)
        {
            DLL unionType = union.g();
            // Union kinds DLL.A and DLL.i are rejected when the object is built.
            bool supported = unionType != DLL.A && unionType != DLL.i;
            if (!supported)
            {
                throw new System.Exception(unionType + " is not supported.");
            }
            // Only the DLL.v kind creates seenRows. lI deduplicates rows only when seenRows
            // exists.
            supported = !(unionType == DLL.v);
            if (!supported)
            {
                seenRows = new HashSet<int>();
            }
            topQuery = union.U();
            bottomQuery = union.h();
            typeConverter = context.mB().DO();
        }

        /// <summary>
        /// Closes the bottom result with PA after the base class handles the top result. A bottom
        /// query that never ran is skipped.
        /// </summary>
        protected override void tB(TG result)
        {
            base.tB(result);
            bool noBottom = bottomResult == null;
            if (!noBottom)
            {
                bottomResult.PA();
            }
        }

        /// <summary>
        /// Runs one half of the union and, when tracing is on, logs which half it is, adding
        /// "(Schema only)" when mode is 2. The finally block passes any error and any result to
        /// XCE.K, and the exception is still rethrown.
        /// </summary>
        private TG ExecuteQuery(DPY query, XiJ context, XiS parameters, int mode, string part)
        {
            System.Exception error = null;
            TG result = null;
            try
            {
                if (XCE.bxh)
                {
                    string[] message = new string[5];
                    message[0] = "*** Executing ";
                    message[1] = part;
                    message[2] = " union query ";
                    message[3] = mode == 2 ? "(Schema only) " : "";
                    message[4] = "*** ";
                    XCE.M(string.Concat(message));
                }
                result = J(query, parameters, mode, context);
            }
            catch (System.Exception ex)
            {
                error = ex;
                throw;
            }
            finally
            {
                XCE.K(error, result);
            }
            TG executed = result;
            return executed;
        }

        /// <summary>
        /// Runs the top query at once. The bottom query either runs now or runs with mode 2 and is
        /// marked deferred. Parameters and context are kept so that ReadRow can run the bottom
        /// query again later.
        /// </summary>
        protected override TG k(XiJ context, DPf table, DAO[] columns, XiS parameters, int mode)
        {
            queryParameters = parameters;
            queryContext = context;
            topResult = ExecuteQuery(topQuery, context, parameters, mode, "top");
            // When fM.N(mode) is false, the bottom query runs with mode 2 if its table name equals
            // the top table name, ignoring case.
            bool check = !fM.N(mode);
            if (!check)
            {
                DPf topTable = topQuery.CB();
                DPf bottomTable = bottomQuery.CB();
                check = !XPr.J(topTable.i(), bottomTable.i());
                if (!check)
                {
                    mode = 2;
                }
            }
            else
            {
                // When fM.N(mode) is true, the bottom query is deferred and runs with mode 2 only
                // if fM.L(mode) is false and context.Or().nY().N() is true.
                check = fM.L(mode) || !context.Or().nY().N();
                if (!check)
                {
                    bottomDeferred = true;
                    mode = 2;
                }
            }
            bottomResult = ExecuteQuery(bottomQuery, context, parameters, mode, "bottom");
            TG result = topResult;
            return result;
        }

        /// <summary>
        /// The top column list is returned, so the union takes the top query's column descriptions
        /// after MapColumns has checked them against the bottom.
        /// </summary>
        protected override DAO[] lq(TG result, XiJ context)
        {
            topColumns = base.lq(result, context);
            bottomColumns = bottomResult.PB();
            MapColumns();
            DAO[] columns = topColumns;
            return columns;
        }

        /// <summary>
        /// Builds columnMap from matching top and bottom columns. Both queries must return the same
        /// number of columns.
        /// </summary>
        private void MapColumns()
		{
			bool sameCount = topColumns.Length == bottomColumns.Length;
			if (!sameCount)
			{
				string message = "Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}";
				throw new System.Exception(string.Format(message, topColumns.Length, bottomColumns.Length));
			}
			XTO<string, DCO<DAO>> aliasMap = new XTO<string, DCO<DAO>>();
			for (int index = 0; index < topColumns.Length; index++)
			{
				DAO topColumn = topColumns[index];
				DAO bottomColumn = bottomColumns[index];
				DAO column = topColumn;
				// The ef value of the bottom column is used unless the top value is negative, or
				// is at least the bottom value while the bottom value is not negative. For
				// example, top 10 and bottom 20 gives 20, top 30 and bottom 20 keeps 30, and top
				// 10 and bottom -1 gives -1.
				int topSize = topColumn.ef(), bottomSize = bottomColumn.ef();
				if (!(topSize < 0 || (topSize >= bottomSize && bottomSize >= 0)))
				{
					topSize = bottomSize;
					column = new DAq(column.tA(), column.tB(), column.tj(), column.tq(), column.tY(), column.tI(),
						column.tr(), column.tZ(), 0, topSize, column.eu(), column.eP(), column.el(),
						column.eV(), column.eS(), column.eG(), column.eH(), column.eC(), column.et(),
						column.ee(), column.eO(),
						DAW.i(column));
				}
				// Each column is keyed by its lower-case alias, or by its name when the alias is
				// empty. When the name differs from the alias, it is also noted as a second key.
				string name = column.tI(), alias = column.tr();
				alias = XPr.a(alias) ? name : alias;
				alias = alias.ToLower();
				name = name.ToLower();
				AddColumn(columnMap, alias, column, true);
				if (!XPr.J(name, alias))
				{
					AddColumn(aliasMap, name, column, false);
				}
			}
			// Name keys are added only where no alias key already uses that text, so aliases take
			// precedence over column names.
			foreach (string key in aliasMap.T())
			{
				if (!columnMap.ContainsKey(key))
				{
					columnMap.T(key, aliasMap.T(key));
				}
			}
		}

        /// <summary>
        /// With checkDuplicates false, a key that is already present is left alone, so the first
        /// column stays. With true, the column is appended unless a column with the same tI and tr,
        /// ignoring case, is already listed.
        /// </summary>
        private void AddColumn(XTO<string, DCO<DAO>> map, string key, DAO column, bool checkDuplicates)
        {
            DCO<DAO> columns;
            bool exists = map.ContainsKey(key);
            if (exists)
            {
                if (!checkDuplicates)
                {
                    return;
                }
                columns = map.T(key);
                foreach (DAO existing in columns.N())
                {
                    if (XPr.J(existing.tI(), column.tI()) && XPr.J(existing.tr(), column.tr()))
                    {
                        return;
                    }
                }
            }
            else
            {
                columns = new DCO<DAO>();
                map.T(key, columns);
            }
            columns.Add(column);
        }

        /// <summary>
        /// Resolves column references against the union as one table, using columnMap built by
        /// MapColumns.
        /// </summary>
        protected override void Pk(DPf table, XiJ context, DAO[] columns)
        {
            DCO<DPf> tables = new DCO<DPf>();
            tables.Add(table);
            context.G(false, false, tables, columnMap, columns, 0);
        }

        /// <summary>
        /// Calls PS on the bottom result with Xkz.byq and marks it open, so ReadRow reads it again
        /// after the top rows.
        /// </summary>
        private void ResetBottom()
        {
            bottomResult.PS(Xkz.byq);
            bottomOpen = true;
        }

        /// <summary>
        /// A deferred bottom result is not reset here, because it has not yet run in its real mode.
        /// The deduplication set is cleared, so each pass starts with no rows seen.
        /// </summary>
        protected override void tj(TG result)
        {
            base.tj(result);
            bool deferred = bottomDeferred;
            if (!deferred)
            {
                ResetBottom();
            }
            deferred = seenRows == null;
            if (!deferred)
            {
                seenRows.Clear();
            }
        }

        /// <summary>
        /// Fills row from the top result first. When the top is exhausted, it reads from the bottom
        /// result and returns null once both are done.
        /// </summary>
        private XiS ReadRow(TG result, XiS row)
		{
			XiS topRow = base.lI(result, row);
			if (topRow != null)
			{
				return topRow;
			}
			// A deferred bottom query runs now for the first time, with the mode from
			// queryContext.Or().nO(), after any result from the earlier run is closed.
			if (!bottomOpen)
			{
				if (bottomDeferred)
				{
					int mode = queryContext.Or().nO();
					if (bottomResult != null)
					{
						bottomResult.PA();
					}
                    bottomResult = ExecuteQuery(bottomQuery, queryContext, queryParameters, mode, "bottom");
					ResetBottom();
					bottomDeferred = false;
				}
				else
				{
					return null;
				}
			}
			bool hasRow;
			hasRow = bottomResult.Pr();
			if (!hasRow)
			{
				bottomOpen = false;
				return null;
			}
			else
			{
				int count = bottomResult.Pj();
				for (int index = 0; index < count; index++)
				{
					// Bottom values are converted with ConvertValue and tagged with the top
					// column's tZ, so every returned row uses the top query's types.
					row.Ce(new XnA(ConvertValue(index, bottomResult.PG(index)), topColumns[index].tZ(), i()));
				}
				return row;
			}
        }

        /// <summary>
        /// Skips any row whose hash is already in seenRows and records the hash of each row it
        /// returns. Without seenRows, rows pass straight through.
        /// </summary>
        protected override XiS lI(TG result, XiS row)
        {
            XiS next;
            int hash;
            do
            {
                row.Clear();
                next = ReadRow(result, row);
                bool distinct = next != null && seenRows != null;
                if (!distinct)
                {
                    return next;
                }
                hash = HashRow(next);
            } while (seenRows.Contains(hash));
            seenRows.Add(hash);
            return next;
        }

        /// <summary>
        /// Converts a value only when the top and bottom tZ codes differ. It then uses the top
        /// column's tZ and eP.
        /// </summary>
        private object ConvertValue(int index, object value)
        {
            object converted;
            bool differs = !(topColumns[index].tZ() == bottomColumns[index].tZ());
            if (!differs)
            {
                converted = value;
            }
            else
            {
                converted = typeConverter.X(typeConverter.du(value), topColumns[index].tZ(), topColumns[index].eP());
            }
            return converted;
        }

        private int HashRow(XiS row)
        {
            int hash = row.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Applies the state to the top result and, when one exists, to the bottom result.
        /// </summary>
        protected override void lZ(TG result, qh state)
        {
            result.PH(state);
			if (bottomResult != null)
			{
				bottomResult.PH(state);
            }
        }
    }

    /// <summary>
    /// Handles a union statement for the base XMi. It has a single value column built on the
    /// union's first table, no extra expressions, and limits taken from the union.
    /// </summary>
    internal class XPX : XMi
    {
        private Dkn valueColumn = null;

        internal XPX(XYq context, XCv connection, Duf statement, XMr<XYq> parent)
            : base(context, connection, statement, parent)
        {
        }

        protected override void VV(DkX<Dkn> columns, DCO<DPf> tables)
        {
            DPL union = (DPL)y();
            DkX<Dkn> topColumns = union.U().Cj();
            DkX<Dkn> bottomColumns = union.h().Cj();
            // The target-list counts are compared only when both parts return a list.
            if (topColumns != null && bottomColumns != null && topColumns.i() != bottomColumns.i())
            {
                throw new System.Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
            }
            DPf table = tables.Ge(0);
            Dkn column = new DLT(table);
            valueColumn = column;
            Xnz reference = new XMi.II(0, column.d(), table);
            DCO<XTh> resolved = L(reference, null, null, false, tables);
            foreach (XTh item in resolved.N())
            {
                s(item, tables);
            }
        }

		/// <summary>
		/// Falls back to the bottom query's table when the base class finds none.
		/// </summary>
		protected override DPf Ol(Duf statement)
		{
			DPf table = base.Ol(statement);
			if (table == null)
			{
				table = ((DPL)statement).h().CB();
			}
			return table;
		}

		protected override DkX<Dkr> OV(Duf statement)
		{
            return null;
		}

		protected override DkX<DPS> OS(Duf statement)
		{
			return ((DPL)statement).te();
		}

        protected override void VS(Duf statement, DCO<DPf> tables)
        {
        }

		/// <summary>
		/// Returns the DLT set by VV, or a new DLT with no table when VV has not run first.
		/// </summary>
		protected override DkX<Dkn> OG(Duf statement)
		{
			DkX<Dkn> columns = new DkX<Dkn>();
			if (valueColumn == null)
			{
				valueColumn = new DLT();
			}
			columns.Add(valueColumn);
			return columns;
		}

		protected override DPf VH(Duf statement, DPf table)
		{
            DPf result = table;
			return result;
		}

		protected override void OH(DCO<DPf> tables)
		{
		}

        /// <summary>
        /// Passes the union's tj and tB values to the context through CI and CZ.
        /// </summary>
        protected override void VG(Duf statement, XiJ context)
        {
            DPL union = (DPL)statement;
            context.CI(union.tj());
            context.CZ(union.tB());
        }
    }

    /// <summary>
    /// Answers the base class's Ot and Oe requests with the tj and tB values of the union node.
    /// </summary>
    internal class XPS : XMf
    {
        public XPS(XYq context, XCv connection, XiJ queryContext)
            : base(context, connection, queryContext)
        {
        }

        protected override int Ot(XMr<XYq> node)
        {
            DPL union = (DPL)node.y();
            int value = union.tj();
            return value;
        }

        protected override int Oe(XMr<XYq> node)
        {
            DPL union = (DPL)node.y();
            int value = union.tB();
            return value;
        }
    }

    /// <summary>
    /// Turns each source row into one output row per value name. The first two function arguments
    /// name the two output columns, and the remaining arguments name the source columns to read.
    /// </summary>
    internal sealed class XPO : XTW
    {
        private DCO<string> valueNames = null,
			outputNames = null;
        private int maxNameLength = 0;

        public XPO(DMD function, Xnv source, DCO<DPf> tables)
            : base(function.o(), source)
        {
            ParseColumns(function);
        }

        private void ParseColumns(DMD function)
        {
            valueNames = new DCO<string>();
            outputNames = new DCO<string>();
            foreach (Dkr argument in function.te())
            {
                // The first two arguments become the output names, and every later argument is a
                // value name. The longest value name sets the width of the second output column.
                if (outputNames.Ck() < 2)
                {
                    outputNames.Add(((Dkn)argument).d());
                    continue;
                }
                string name = ((Dkn)argument).d();
                if (name.Length > maxNameLength)
                {
                    maxNameLength = name.Length;
                }
                valueNames.Add(name);
            }
        }

        /// <summary>
        /// References to either output name, ignoring case, are not passed to the base class.
        /// </summary>
        public override void lu(Xnz column, Xnz reference)
        {
            bool isOutput = reference != null && (XPr.J(reference.eG(), outputNames.Ge(0)) ||
                XPr.J(reference.eG(), outputNames.Ge(1)));
            if (isOutput)
            {
                return;
            }
            base.lu(column, reference);
        }

        protected override void te(XiJ context)
        {
        }

		/// <summary>
		/// Builds two output columns from the first source child column. The first takes that
		/// child's type and details under output name 0. The second is a type 16 column, ef
		/// maxNameLength, under output name 1.
		/// </summary>
		protected override DAO[] mH()
		{
			Xnv[] sources = y();
			if (sources == null || sources.Length == 0)
			{
				throw new System.Exception("Unpivot columns should be specified.");
			}
			DAO[] columns = null;
			int valueType = int.MaxValue;
			foreach (Xnv source in sources)
			{
				int position = 0;
				Xnv[] children = source.eq();
				foreach (Xnv child in children)
				{
                    DAO column = child.lP(child.ej(), position);
					if (columns == null)
					{
						valueType = column.tZ();
						columns = new DAO[2];
						columns[0] = new DAq(eB(), column.tB(), column.tj(), eG(), eG(), outputNames.Ge(0), outputNames.Ge(0),
							column.tZ(), column.ex(), column.ef(), column.eu(), column.eP(), column.el(),
							column.eV(), column.eS(), column.eG(), column.eH(), column.eC(), column.et(),
							null, null, null);
						columns[1] = new DAq(eB(), "", "", eG(), eG(), outputNames.Ge(1), outputNames.Ge(1),
							16, 0, maxNameLength, 0, 0, false, false, false,
							true, true, false, false,
							null, null, null);
					}
					else
					{
						// Every later child must have the same tZ code as the first one, or the
						// unpivot fails.
						if (column.tZ() != valueType)
						{
							throw new System.Exception("Incomparable type of unpivot columns.");
						}
					}
					position++;
				}
			}
			DAO[] result = columns;
			return result;
		}

        /// <summary>
        /// Each input row becomes an XPB that serves the values from tk(row) one at a time, paired
        /// with valueNames.
        /// </summary>
        protected override TG tO(XiS row)
        {
            TG result = new XPB(valueNames, tk(row), p());
            return result;
        }

        protected override Xnf lj(TG result, int index)
        {
            Xnf value = (Xnf)result.PG(index);
            return value;
        }
    }

    /// <summary>
    /// Serves the values built by XPO one row at a time. Column 0 gives the value, and any other
    /// index gives the matching name as a type 16 XnA.
    /// </summary>
    internal sealed class XPB : TG
    {
        private DCO<string> names;
        private DCO<Xnf> values;
        private DAO[] columns;
        private int position = -1;

        public XPB(DCO<string> names, DCO<Xnf> values, DAO[] columns)
        {
            this.names = names;
            this.values = values;
            this.columns = columns;
        }

        public bool PY()
        {
            bool result = false;
            return result;
        }

		/// <summary>
		/// Moves to the next value and returns false, without moving, once the last value has been
		/// served. With three values it returns true three times.
		/// </summary>
		public bool Pr()
		{
			if (position + 1 >= values.Ck())
			{
                return false;
			}
			position++;
			return true;
		}

		/// <summary>
		/// Only mode -1 is handled. It moves back to before the first value and returns true. Any
		/// other mode returns false and changes nothing.
		/// </summary>
		public bool PS(int mode)
		{
			if (mode == -1)
			{
                position = -1;
                return true;
			}
            return false;
		}

        public void PA()
        {
            names = null;
            values = null;
        }

        public DAO[] PB()
        {
            DAO[] result = columns;
            return result;
        }

		/// <summary>
		/// Returns null before the first Pr call or after the values run out.
		/// </summary>
		public object PG(int index)
		{
			if (position < 0 || position >= values.Ck())
				return null;
			return index == 0 ? values.Ge(position) : new XnA(names.Ge(position), 16, false);
		}

        public object fq(int index, int size)
        {
            object value = PG(index);
            return value;
        }

        public int Pj()
        {
            int count = columns.Length;
            return count;
        }

        public int Pq()
        {
            int count = 0;
            return count;
        }

        public void PH(qh state)
        {
        }
    }

	/// <summary>
	/// Provides static methods to perform string comparison functions
	/// </summary>
	internal class XPr
	{
		public static int o(string first, string second)
		{
			int result = string.Compare(first, second, ignoreCase: true);
			return result;
		}

		public static int T(string first, string second)
		{
			int result = string.Compare(first, second, ignoreCase: true);
			return result;
		}

		public static bool J(string first, string second)
		{
			bool equal = o(first, second) == 0;
			return equal;
		}

		/// <summary>
		/// Treats null and "" the same way. Code in this document uses it to test whether an alias
		/// is empty.
		/// </summary>
		public static bool a(string value)
		{
			bool empty = value == null || value.Length == 0;
			return empty;
		}
	}

    /// <summary>
    /// An XnA with type code -99 that also counts how many times K is called, starting from zero.
    /// </summary>
    internal class XPn : XnA
    {
        private long counter = 0L;

        public XPn(object value)
            : base(value, -99, false)
        {
        }

        public void K()
        {
            counter++;
        }

        public long M()
        {
            long count = counter;
            return count;
        }
    }

    /// <summary>
    /// Adds a value that starts as decimal zero. Callers read it with kC and replace it with d.
    /// </summary>
    internal sealed class XPi : XPn
    {
        private Xnf accumulator;

        public XPi(object value)
            : base(value)
        {
            accumulator = new XnA((object)0m);
        }

		public Xnf kC()
		{
			return accumulator;
		}

		public void d(Xnf value)
		{
			accumulator = value;
		}
    }

	/// <summary>
	/// HB buffers values instead of storing them. h combines the buffered values and stores only
	/// the combined result in the base.
	/// </summary>
	internal sealed class XPT : XPn
	{
		private DCO<Xnf> values = new DCO<Xnf>();

		public XPT()
				: base(null)
		{
		}

		/// <summary>
		/// With nothing buffered it does nothing. Otherwise it combines the values according to
		/// kind, clears the buffer, and passes the result's eD to the base HB.
		/// </summary>
		public void h(int kind, XYq context)
		{
			if (values.Ck() == 0)
			{
				return;
			}
			Xnf result = new XuO(context).N(values, kind);
			values.Clear();
			base.HB(result.eD());
		}

		/// <summary>
		/// Counts as empty only when nothing is buffered and the base is empty too.
		/// </summary>
		public override bool el()
		{
			bool empty = values.Ck() == 0 && base.el();
			return empty;
		}

		public override void HB(object value)
		{
			values.Add((Xnf)value);
		}
	}

	/// <summary>
	/// Serves the rows of a literal VALUES list. The first row sets the column count, types and
	/// names, and each later row is converted to those types.
	/// </summary>
	internal class XPC : TG
	{
		private DCO<object[]> rows;
		private readonly DkX<Dkr> columnNames;
		private DAO[] columns;
		private readonly XDY converter;
		private int rowIndex = -1;

		private XPC(DkX<Dkr> names, DkX<Dkr> values)
		{
			converter = new XDY();
			columnNames = names != null ? names : new DkX<Dkr>();
			LoadRows(values);
		}

		/// <summary>
		/// An item that is a DMh becomes one row with one cell per item. Any other non-null item
		/// becomes a one-cell row. A null item adds a null row.
		/// </summary>
		private void LoadRows(DkX<Dkr> values)
		{
            int count = values.i();
			rows = new DCO<object[]>(count);
			for (int rowNumber = 0; rowNumber < count; rowNumber++)
			{
				Dkr value = values.W(rowNumber);
				object[] row = null;
				if (value is DMh)
				{
					DMh list = (DMh)value;
                    Dkr[] items = list.X();
					row = new object[items.Length];
					// Column names come from the supplied name list when it is long enough.
					// Otherwise they are Column0, Column1 and so on. Types are taken from the
					// first row's items.
					if (rowNumber == 0)
					{
						columns = new DAO[items.Length];
					}
					for (int index = 0; index < items.Length; index++)
					{
						if (rowNumber == 0)
						{
							int type = items[index].tP().tw();
                            string name = "Column" + index;
							if (index < columnNames.i())
							{
								name = ((DMS)columnNames.W(index)).d();
							}
							columns[index] = DAq.o(index, null, null, name, name, new DAO(name, type, index));
						}
                        object raw = items[index].tP().tA();
						try
						{
							// A value that fails to convert leaves its cell null and does not stop
							// loading.
							row[index] = converter.fA(raw, columns[index].tZ(), columns[index].eP(), "");
						}
						catch (System.Exception)
						{
						}
					}
				}
				else if (value != null)
				{
					if (rowNumber == 0)
					{
						string name = "Column0";
						if (columnNames.i() > 0)
						{
							name = ((DMS)columnNames.W(0)).d();
						}
						columns = new DAO[] { DAq.o(0, null, null, name, name, new DAO(name, value.tP().tw(), 0)) };
					}
					row = new object[1];
                    object raw = value.tP().tA();
					try
					{
						row[0] = converter.fA(raw, columns[0].tZ(), columns[0].eP(), "");
					}
					catch (System.Exception)
					{
					}
				}
				rows.Add(row);
			}
		}

		/// <summary>
		/// Matches tables where DL is true and the name is VALUES_DERIVED_TABLE, ignoring case.
		/// </summary>
		public static bool a(DPf table)
		{
			bool isValues = table.DL() && XPr.J(table.i(), "VALUES_DERIVED_TABLE");
			return isValues;
		}

		public static TG p(DPA table)
		{
			TG result = new XPC(table.M(), table.J());
			return result;
		}

		public bool PY()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Moves forward before testing, so the first call goes to row 0 and each call after the
		/// last row returns false.
		/// </summary>
		public bool Pr()
		{
			rowIndex++;
			bool hasRow = rowIndex < rows.Ck();
			return hasRow;
		}

		public bool PS(int mode)
		{
			if (mode == -1)
			{
				rowIndex = -1;
                return true;
			}
            return false;
		}

		public void PA()
		{
		}

		public DAO[] PB()
		{
			DAO[] result = columns;
			return result;
		}

		/// <summary>
		/// An index outside the column range gives null.
		/// </summary>
		public object PG(int index)
		{
			object value = index >= 0 && index < Pj() ? rows.Ge(rowIndex)[index] : null;
			return value;
		}

		public object fq(int index, int size)
		{
			object value = index >= 0 && index < Pj() ? rows.Ge(rowIndex)[index] : null;
			return value;
		}

        public int Pj()
        {
            int count = columns.Length;
            return count;
        }

		public int Pq()
		{
			int count = -1;
			return count;
		}

		public void PH(qh state)
		{
		}
	}
}

/*
 * Rewrites a single-source select with a wide select list into several copies of that select, each
 * returning one slice of the columns, and joins the copies back together on the primary keys of
 * the FROM tables. BuildSlicedQuery drives the rewrite: it splits the columns, gathers keys
 * through CollectAllPrimaryKeys and CollectPrimaryKeys, and calls BuildJoinKeys for each slice.
 * BuildJoinKeys may add hidden key columns to the slice and to the outer query. A null result from
 * BuildSlicedQuery leaves the query unchanged.
 */
using System;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Splits a wide select list into slices evaluated as nested queries, which are joined back on the primary keys
	/// </summary>
	internal sealed class NestedQueryRewriter  : hKS
	{
		/// <summary>
		/// Creates instance of the slicing transformation
		/// </summary>
		/// <param name="query">query</param>
		/// <param name="parameters">query parameters</param>
		/// <param name="extension">the extension which created that instance</param>
		public NestedQueryRewriter(hyF query, IParameterSet parameters, hTe extension)
			: base(query, parameters)
		{
			// Used to read column metadata for primary keys and the option that decides whether
			// the filter is dropped from each slice.
			this.extension = extension;
		}
			
		/// <summary>
		/// A slice's name comes from the index of the first select-list column in it, so five
		/// columns with a slice size of 2 give slices with indexes 0, 2 and 4.
		/// </summary>
		private string SliceName(int index)
		{
			return hTR.K("VST_") + index;
		}

		/// <summary>
		/// Appends a ColumnRef for each primary-key column of the table, then recurses into the
		/// tables joined from it, so a join chain adds its keys in left-to-right order. A table
		/// that passes the first check but has no key column throws, because the slices could not
		/// be joined back without one.
		/// </summary>
		private void CollectPrimaryKeys(ColumnSpec2 table, global::ItemList<IItem> keys, hTe extension)
		{
			if (!hZh.U(table))
			{
				ProcedureInfo[] columns = extension.S().qV(table.D(), table.Q(), table.e());
				bool found = false;
				foreach (ProcedureInfo column in columns)
				{
					if (column.CL())
					{
						keys.Add(new ColumnRef(table, column.K()));
						found = true;
					}
				}
				if (!found)
				{
					throw new System.Exception("Primary key not found in '" + table.e() + "' in order to calculate a self-join query.");
				}
			}
			if (table.rO())
			{
				CollectPrimaryKeys(table.v().i(), keys, extension);
			}
			if (table.ry())
			{
				CollectPrimaryKeys(table.S(), keys, extension);
			}
		}

		private global::ItemList<IItem> CollectAllPrimaryKeys(global::ItemList<ColumnSpec2> tables, global::ItemList<IItem> keys, hTe extension)
		{
			foreach (ColumnSpec2 table in tables)
			{
				CollectPrimaryKeys(table, keys, extension);
			}
			return keys;
		}

		/// <summary>
		/// Keys come back in input order, so the caller can pair the keys of two slices by
		/// position. A key matches a slice column with the same name and either the same table name
		/// or no table on both sides. When nothing matches, a hidden key column is added to both
		/// the slice and addedColumns.
		/// </summary>
		private global::ItemList<IItem> BuildJoinKeys(global::ItemList<IItem> keys, string alias, global::ItemList<IItem> columns, global::ItemList<IItem> addedColumns)
		{
			ContextVariableDictionary<ColumnSpec2, ColumnSpec2> aliases = new ContextVariableDictionary<ColumnSpec2, ColumnSpec2>();
			global::ItemList<IItem> result = new global::ItemList<IItem>();
			foreach (IItem key in keys)
			{
				ColumnSpec2 table = key.VW();
				ColumnSpec2 aliasTable = aliases.m(table);
				if (aliasTable == null)
				{
					aliasTable = ColumnSpec2.w(alias).L();
					aliases.D(table, aliasTable);
				}
				IItem match = null;
				foreach (IItem column in columns)
				{
					if (!(column is ColumnRef))
					{
						continue;
					}
					if (!hZh.h(column.S(), key.S()))
					{
						continue;
					}
					ColumnSpec2 columnTable = column.VW(), keyTable = key.VW();
					if (columnTable != null && keyTable != null && hZh.h(columnTable.y(), keyTable.y()))
					{
						match = column;
						break;
					}
					if (columnTable == null && keyTable == null)
					{
						match = column;
						break;
					}
				}
				if (match == null)
				{
					match = new ColumnRef(table, key.S(), hTR.K("VSPK"));
					columns.Add(match);
					addedColumns.Add(match);
				}
				ColumnRef reference = new ColumnRef(aliasTable, match.P());
				result.Add(reference);
			}
			return result;
		}

		protected override LiveTableTarget BuildSlicedQuery(hyF query)
		{
			ConnectionProperty statement = query.oo().b().w();
			// Only this statement kind, with exactly one source that is a plain select, is sliced;
			// anything else returns null and is left untouched.
			if ((statement is hRS) == false)
			{
				return null;
			}
			ItemList<LiveTableTarget> sources = ((hRS)statement).O();
			if (sources == null || sources.sC() != 1 || !(sources.tk(0) is QueryRequest3))
			{
				return null;
			}
			QueryRequest3 select = (QueryRequest3)sources.tk(0);
			global::ItemList<IItem> columns = select.VN();
			int sliceSize = ((hRS)statement).S();
			bool dropFilter = extension.y().Mi();
			Condition filter = dropFilter ? null : query.xG(select.Vs());
			Condition where = select.w();
			//--- slice the select list
			var columnTables = new ContextVariableDictionary<string, string>();
			ItemList<global::ItemList<IItem>> slices = new ItemList<global::ItemList<IItem>>();
			ItemList<string> sliceNames = new ItemList<string>();
			global::ItemList<IItem> slice = new global::ItemList<IItem>();
			slices.Add(slice);
			string sliceName = SliceName(0);
			sliceNames.Add(sliceName);
			for (int i = 0; i < columns.U(); ++i)
			{
				IItem column = columns.m(i);
				string key = sliceName;
				string tableName = null;
				ColumnSpec2 table = column.VW();
				if (table == null)
				{
					table = select.Vs();
				}
				tableName = table.y();
				key += tableName;
				columnTables.D(key, tableName);
				slice.Add(column);
				// The last-column check runs before the split check, so a list whose length is an
				// exact multiple of the slice size never leaves an empty trailing slice. If
				// everything fits in the first slice, no rewrite is made.
				if (i + 1 == columns.U())
				{
					if (slices.sC() == 1)
					{
						hZP trace = hyu.T(query);
						trace.TraceNote("Slicing is not required", hZy.B_);
						return null;
					}
					break;
				}
				if (slice.U() == sliceSize)
				{
					slice = new global::ItemList<IItem>();
					slices.Add(slice);
					sliceName = SliceName(i + 1);
					sliceNames.Add(sliceName);
				}
			}
			//--- primary keys of the FROM tables
			global::ItemList<IItem> primaryKeys = CollectAllPrimaryKeys(select.L(), new global::ItemList<IItem>(), extension);
			ColumnSpec2 joined = null;
			global::ItemList<IItem> previousKeys = null;
			//--- output
			QueryRequest3 outer = new QueryRequest3(select.h());
			global::ItemList<IItem> outerColumns = new global::ItemList<IItem>();
			outerColumns.Add(new DataSourceOptions());
			outer.NE(outerColumns);
			hRg result = new hRg(outer, false, hRg.oU.G);
			// Slices are joined from last to first. The last slice is the starting table, and each
			// earlier slice is wrapped around the tree built so far, with its keys matched by
			// position to those of the slice joined before it and the equalities combined with
			// AND.
			for (int i = slices.sC() - 1; i >= 0; --i)
			{
				global::ItemList<IItem> sliceColumns = slices.tk(i);
				string name = sliceNames.tk(i);
				QueryRequest3 sliceQuery = (QueryRequest3)select.Vt();
				if (dropFilter)
				{
					sliceQuery.b(null);
				}
				hRg nested = new hRg(sliceQuery, false, hRg.oU.G);
				nested.NE(sliceColumns);
				if (filter != null)
				{
					nested = hTR.L(nested, "NESTED_QUERY", filter);
				}
				if (i == slices.sC() - 1)
				{
					previousKeys = BuildJoinKeys(primaryKeys, name, sliceColumns, result.L());
					joined = ColumnSpec2.g(nested).L(name).L();
				}
				else
				{
					global::ItemList<IItem> keys = BuildJoinKeys(primaryKeys, name, sliceColumns, result.L());
					ARD condition = null;
					for (int j = 0; j < previousKeys.U(); ++j)
					{
						IItem previousKey = previousKeys.m(j);
						IItem currentKey = keys.m(j);
						ComparisonCondition equality = new ComparisonCondition((Condition)currentKey, ExecutionMode.L, (Condition)previousKey);
						if (j == 0)
						{
							condition = equality;
							if (previousKeys.U() == 1)
							{
								break;
							}
						}
						else
						{
							condition = new CompoundCondition(equality, AZI.And, condition);
						}
					}
					AZN join = new AZN(ATO.A, joined, condition);
					joined = ColumnSpec2.n(null, null, "NESTED_QUERY").L(name).e(join).w(null).O(nested).m(null).U(null).A(null).L();
					previousKeys = keys;
				}
			}
			result.NM(joined);
			// The outer query keeps the computed filter, or falls back to the select's original
			// WHERE condition when there is no filter.
			if (filter != null)
			{
				result.b((Condition)filter.Vt());
			}
			else if (where != null)
			{
				result.b((Condition)where.Vt());
			}
			return result;
		}

		protected override hcZ Execute(hyD request, hyF query, bool flag)
		{
			hcZ result = base.Execute(request, query, forwardedFlag);
			return result;
		}

		/// <summary>
		/// Returns early when the connection property DisableMergeOptimization is set, when the
		/// options flag Mi() is set, or when there is no parsed statement. Otherwise each join of
		/// an hRg primary target is passed to that target's T method.
		/// </summary>
		protected override void ApplyMergeOptimization(hyF query, hyg options)
		{
			bool disabled = ((ConnectionBase2)query.oq()).fu("DisableMergeOptimization", false);
			if(disabled || options.Mi() || query.oo() == null || query.oo().b() == null)
			{
				return;
			}
			LiveTableTarget primary = query.oo().b().D();
			if(primary is hRg)
			{
				foreach(AZN join in primary.af())
				{
					((hRg)primary).T(join.i());
				}
			}
		}

		private hTe extension;
		private bool forwardedFlag = false;
	}
}

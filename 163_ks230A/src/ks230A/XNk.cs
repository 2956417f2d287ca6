/*
 * Wraps a query's statement in nested queries so that each item listed in query.j((Pzg)0) is
 * selected by the outer query. BuildColumnMap first records, for each select column, the columns
 * XNS.P gives for it. Gx builds the inner select list from these, nests it under a generated alias
 * and adds each referenced column to the outer list once. It then wraps the result again and
 * appends the extra mapped columns. When the inner list ends up empty, FindFirstTable locates a
 * table without a join, and Xjl.g supplies that table's columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ks230A
{
	internal sealed class XNk : XNS
	{

		public XNk(XNy b) : base(b)
		{
		}

		protected override PdC Gx(XNy query, Xbt options)
		{
			PjN<object> referenced = query.j((Pzg)0);
			XNS.fs columnMap;
			PoN<Por> selectList;
			Pdu innerQuery;
			PoN<Por> innerColumns, extraColumns;
			Por column;
			PoN<Por> mapped;
			Por item;
			bool isEmpty;
			string alias;
			Pdu outerQuery;
			PoN<Por> outerColumns;
			PdM firstTable;
			PoN<Por> expanded;
			PoM printer;
			lly message;
			System.Collections.Generic.HashSet<object> seen;
			object entry;
			XdQ wrapper;
			PdC result;
			// Nothing is done when query.j((Pzg)0) is null or its AT() is 0, or when the statement
			// is a PdS.
			bool flag = referenced != null && referenced.AT() != 0;
			if (!flag)
			{
				result = null;
				return result;
			}
			flag = query.F() is PdS;
			if (flag)
			{
				result = null;
				return result;
			}
			// The map is built from the original select list before the copy below is changed.
			columnMap = this.BuildColumnMap(query, referenced);
			selectList = query.F().AN();
			innerQuery = (Pdu)query.F().AD();
			innerColumns = new PoN<Por>();
			extraColumns = new PoN<Por>();
			Pow<Por> enumerator = selectList.F();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					// A column with no map entry is copied via AD(). Otherwise its mapped columns
					// take its place, and those other than the column itself also go to
					// extraColumns for the outermost query. An empty mapped list drops the column
					// from the inner list.
					mapped = (PoN<Por>)columnMap.R(column);
					flag = mapped == null;
					if (flag)
					{
						innerColumns.Add((Por)column.AD());
					}
					else
					{
						Pow<Por> mappedEnumerator = mapped.F();
						try
						{
							while (mappedEnumerator.MoveNext())
							{
								item = mappedEnumerator.Current;
								flag = (object)item == (object)column;
								if (!flag)
								{
									extraColumns.Add(item);
								}
								innerColumns.Add(item);
							}
						}
						finally
						{
							if (mappedEnumerator != null)
							{
								((IDisposable)mappedEnumerator).Dispose();
							}
						}
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// Emptiness is measured before wrapping, because the expansion below depends on it.
			isEmpty = innerColumns.y() == 0;
			// The copy is wrapped in an XdQ with true and (XdQ.lr)1 and given the columns, then
			// nested under a generated alias through XNS.a to make outerQuery.
			innerQuery = new XdQ(innerQuery, true, (XdQ.lr)1);
			innerQuery.IL(innerColumns);
			alias = XNS.t("mq1234567890");
			outerQuery = XNS.a(innerQuery, alias, (Pot)null);
			outerColumns = outerQuery.AN();
			flag = isEmpty;
			if (flag)
			{
				flag = Xbw.c;
				if (flag)
				{
					Xbw.H("\n[!!!] Mocking with nested query having an empty SELECT list.");
				}
				// With an empty inner list, the outer columns are cleared and the inner list is
				// filled from Xjl.g for the first join-free table; if none is found, it stays
				// empty. Xbw.c only controls logging.
				outerColumns.Clear();
				firstTable = XNk.FindFirstTable(innerQuery.R());
				flag = firstTable != null;
				if (flag)
				{
					expanded = Xjl.g(query.P(), firstTable);
					innerColumns.i((ICollection<Por>)expanded);
					flag = Xbw.c && expanded != null && expanded.y() > 0;
					if (flag)
					{
						printer = PoM.y();
						message = new lly("[!!!] Empty SELECT list is expanded implicitly with:\"\n");
						enumerator = expanded.F();
						try
						{
							while (enumerator.MoveNext())
							{
								item = enumerator.Current;
								message.ff("\t\tSqlColumn: ").ff(printer.uH(item));
								message.ff("\n");
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						Xbw.H(message.ToString());
					}
				}
			}
			// Each referenced Por is added once to the outer list; seen removes repeats by object
			// Equals, and entries that are not Por are skipped.
			seen = new System.Collections.Generic.HashSet<object>();
			lXr<object> entries = referenced.n();
			try
			{
				while (entries.MoveNext())
				{
					entry = entries.Current;
					flag = entry is Por && !seen.Contains(entry);
					if (flag)
					{
						outerColumns.Add((Por)entry);
						seen.Add(entry);
					}
				}
			}
			finally
			{
				if (entries != null)
				{
					((IDisposable)entries).Dispose();
				}
			}
			// The outermost XdQ uses false and (XdQ.lr)0, and extraColumns are appended to its F()
			// list.
			wrapper = new XdQ(outerQuery, false, (XdQ.lr)0);
			wrapper.F().i((ICollection<Por>)extraColumns);
			result = wrapper;
			return result;
		}

		/// <summary>
		/// Find the first table spec nested in a table spec (i.e. Join) that has no JOIN.
		/// </summary>
		private static PdM FindFirstTableWithoutJoin(PdM table)
		{
			PdM left, next, result;
			// A null table, or one reporting Ag() or AE(), yields null; an AU() table is returned
			// at once.
			bool flag = table == null || (table.Ag() || table.AE());
			if (flag)
			{
				result = null;
				return result;
			}
			flag = table.AU();
			if (flag)
			{
				result = table;
				return result;
			}
			// For an Ab() table without Ak(), the table itself is the answer; otherwise the search
			// goes into the table of its U() join. If that fails, an Ay() table is searched
			// through E().
			flag = table.Ab();
			if (flag)
			{
				flag = table.Ak();
				if (!flag)
				{
					result = table;
					return result;
				}
				left = XNk.FindFirstTableWithoutJoin(table.U().a());
				flag = left != null;
				if (flag)
				{
					result = left;
					return result;
				}
			}
			flag = table.Ay();
			if (flag)
			{
				next = XNk.FindFirstTableWithoutJoin(table.E());
				flag = next != null;
				if (flag)
				{
					result = next;
					return result;
				}
			}
			result = null;
			return result;
		}

		private static PdM FindFirstTable(PoN<PdM> tables)
		{
			PdM table, found, result;
			// Returns the first non-null result over tables in order, or null for a null list or
			// when no table yields one.
			bool flag = tables == null;
			if (flag)
			{
				result = null;
				return result;
			}
			Pow<PdM> enumerator = tables.F();
			try
			{
				while (enumerator.MoveNext())
				{
					table = enumerator.Current;
					found = XNk.FindFirstTableWithoutJoin(table);
					flag = found != null;
					if (flag)
					{
						result = found;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// This builds a mapping of columns in the given list of columns to columns
		/// they are available as in the transpiled query's SELECT list.
		/// </summary>
		private XNS.fs BuildColumnMap(XNy query, PjN<object> referenced)
		{
			PoN<Por> selectList = query.F().AN();
			XNS.fs map = new XNS.fs();
			Por column;
			PoN<Por> columns;
			XNS.fs result;
			Pow<Por> enumerator = selectList.F();
			try
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					columns = new PoN<Por>();
					// XNS.P fills a fresh list for each select column, and the list is stored even
					// when it is empty.
					XNS.P(column, referenced, columns, query, true);
					map.i(column, columns);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = map;
			return result;
		}
	}
}

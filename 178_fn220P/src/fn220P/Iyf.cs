/*
 * Splits a SELECT into one query per filter value for tables registered by a subclass. gi clears
 * its shared maps, applies the criteria in m and calls the abstract kf so the subclass can fill k
 * (table to split column names), m and csy, then builds the split copies. It returns null for
 * non-SELECT statements, when connection.mq() is true, or when no copy was made.
 */
using System;

namespace fn220P
{
	internal abstract class Iyf : NNb
	{
		protected internal jg l;

		protected internal string t;

		protected internal kuf<string, string[]> k = new kuf<string, string[]>();

		protected internal kuf<string, Iuy> m = new kuf<string, Iuy>();

		/// <summary>
		/// Values above zero are passed to dl.Y when extracting filter values; -1 and 0 use dl.s
		/// instead.
		/// </summary>
		protected internal int csy = -1;

		private Nou<Ncl> splitQueries = new Nou<Ncl>();

		public abstract void kf();

		public Ncl[] gi(ey connection, Ncl query)
		{
			if (connection.mq())
			{
				return null;
			}
			l = connection;
			NSg statement = query.Y();
			Ncl[] result = null;
			if (statement.e() == Nee.SelectStatement)
			{
				t = statement.b().J().ToLower();
				splitQueries.Clear();
				k.Clear();
				m.Clear();
				ApplyCriteria((NSg)statement.pl());
				kf();
				AddSplitQueries(query);
				if (splitQueries.pN() > 0)
				{
					result = (Ncl[])splitQueries.a(typeof(Ncl));
					splitQueries.Clear();
				}
				k.Clear();
				m.Clear();
			}
			return result;
		}

		private void AddSplitQueries(Ncl query)
		{
			NSg statement = query.Y();
			if (!IsSplitTable(t))
			{
				return;
			}
			Nld criteria = statement.n().pS();
			if (criteria == null)
			{
				return;
			}
			string[] columnNames = k.t(t);
			foreach (string columnName in columnNames)
			{
				Nou<string> values = new Nou<string>();
				if (csy > 0)
				{
					dl.Y(criteria, values, columnName, csy);
				}
				else
				{
					dl.s(criteria, values, columnName);
				}
				if (values.pN() <= 0)
				{
					continue;
				}
				// Each extracted value yields a clone of the statement with that single value
				// applied, so two values give two queries.
				foreach (string value in values)
				{
					try
					{
						Iuf filter = new Iuf(columnName, value, csy);
						NSg copy = statement.cL();
						filter.gy(copy);
						splitQueries.Add(new Ncl(copy, 1));
					}
					catch (Exception exception)
					{
						// Failures are rethrown as hb with an empty code.
						throw new hb("", fc.PE(exception));
					}
				}
			}
		}

		private bool IsSplitTable(string tableName)
		{
			bool result = k.ContainsKey(tableName);
			return result;
		}

		private void ApplyCriteria(NSg statement)
		{
			Iuf filter = new Iuf(m);
			try
			{
				filter.gy(statement);
			}
			catch (Exception exception)
			{
				throw new hb("", fc.PE(exception));
			}
		}
	}
}

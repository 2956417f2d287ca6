/*
 * Holds the columns visible in one query scope, chained to a parent scope, and resolves a
 * reference by walking outward so inner scopes shadow outer ones. elo indexes columns by
 * lower-cased name and alias, while a separate ordered list records a select's output columns.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class ExO
	{
		public readonly ExO r;
		
		public readonly hlD<string, SlR<Exb>> elo;
		
		private SlR<Exb> allColumns;
		
		internal ExO(ExO parent)
		{
			this.r = parent;
			this.elo = new hlD<string, SlR<Exb>>();
			this.allColumns = new SlR<Exb>();
		}
		
		public void P(Exb column)
		{
			// A column with both a name and an alias is listed under both keys, so either one
			// finds it.
			bool flag = !aa.SZ(column.f);
			if (flag)
			{
				this.AddByName(column.f.ToLower(), column);
			}
			flag = !aa.SZ(column.b);
			if (flag)
			{
				this.AddByName(column.b.ToLower(), column);
			}
		}
		
		private void AddByName(string name, Exb column)
		{
			bool flag = !this.elo.ContainsKey(name);
			if (flag)
			{
				this.elo.k(name, new SlR<Exb>());
			}
			this.elo.k(name).Add(column);
		}
		
		public void X(Exb column)
		{
			this.allColumns.Add(column);
		}
		
		public SlR<Exb> k()
		{
			SlR<Exb> result = this.allColumns;
			return result;
		}
		
		public Exb k(Sfv source, Sih item, bool matchAlias)
		{
			string text = item.A().ToLower();
			SOi table = item.uy();
			// A qualified reference never matches by alias.
			bool flag = table != null;
			if (flag)
			{
				matchAlias = false;
			}
			ExO scope = this;
			while (scope != null)
			{
				Exb exb = scope.FindInScope(source, table, text, matchAlias);
				flag = (exb != null);
				if (flag)
				{
					return exb;
				}
				scope = scope.r;
			}
			return null;
		}
		
		private Exb FindInScope(Sfv source, SOi table, string name, bool matchAlias)
		{
			Exb result;
			bool flag = !this.elo.ContainsKey(name);
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (table != null);
				if (flag)
				{
					// The qualifier is mapped to a table object through source.tK. If that gives
					// null, this scope reports no match.
					table = source.tK(table.T());
					flag = (table == null);
					if (flag)
					{
						result = null;
						return result;
					}
				}
				Exb exb = null;
				SlR<Exb> candidates = this.elo.k(name);
				KKh<Exb> items = candidates.R();
				try
				{
					while (items.MoveNext())
					{
						Exb current = items.get_Current();
						// An alias match returns at once, even after an earlier name match: with
						// candidates [name x, alias x], looking up x with matchAlias returns the
						// second.
						flag = (matchAlias && aa.PV(name, current.b));
						if (flag)
						{
							return current;
						}
						flag = (exb == null);
						if (flag)
						{
							// Otherwise the first candidate whose name matches is kept, and for a
							// qualified reference its table must be the same object.
							bool tableMatches = table == null || (object)table == (object)current.q;
							flag = (tableMatches && aa.PV(name, current.f));
							if (flag)
							{
								exb = current;
							}
						}
					}
				}
				finally
				{
					if (items != null)
					{
						((System.IDisposable)items).Dispose();
					}
				}
				result = exb;
			}
			return result;
		}
	}
}

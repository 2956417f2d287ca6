/*
 * Flattens the FROM entries of each SELECT it reaches and descends through ERV nodes. An entry
 * with Z() set is unwrapped through j() into a copy of the innermost table. An entry that EVJ.V
 * marks is rebuilt by FlattenTable when EVJ.j allows it, and otherwise raises a not-supported
 * error. The rebuilt list is written back to the select only if some entry changed.
 */
using System;
using System.Collections.Generic;
namespace eg220n
{
	internal sealed class ElV : ElE
	{
		public ElV(ElE parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void ly(EnZ statement, cyb context)
		{
			if (statement is ERR)
			{
				if (statement is ERV)
				{
					this.ly(((ERV)statement).L(), context);
					this.ly(((ERV)statement).w(), context);
				}
				else
				{
					ERm select = (ERm)statement;
					Emb visitor = new Emb(this, this.q, context);
					select.vn(visitor);
					EIT<ERZ> tables = select.p();
					bool changed = false;
					for (int index = 0; index < tables.M(); index++)
					{
						ERZ table = tables.w(index);
						if (table.Z())
						{
							ERZ flattened = ElV.FlattenTable(table);
							tables.K(index, flattened);
							changed = true;
							table = flattened;
						}
						// When the Z() branch above replaced the entry, this check runs on the
						// flattened entry, not on the original.
						if (EVJ.V(table))
						{
							if (EVJ.j(table))
							{
								ERZ rewritten = ElV.FlattenTable(table);
								tables.K(index, rewritten);
								changed = true;
							}
							else
							{
								string s = "Normalization No Support Exception";
								string t = "Normalization is not supported for the SQL statement '{0}'.";
								object[] r = new object[1];
								r[0] = select.ToString();
								throw EVb.j(s, t, r);
							}
						}
					}
					if (changed)
					{
						select.a(tables);
					}
				}
			}
		}
		/// <summary>
		/// Copies the table with its join slot and j() slot cleared, first recursing through any
		/// Z() wrappers. When EVJ.j holds, the joins gathered from L() by Emw.gk are appended in
		/// order with Ely.X, and each joined table is unwrapped and detached the same way.
		/// Otherwise only the table's own join is appended, and its joined table is kept as it is.
		/// </summary>
		private static ERZ FlattenTable(ERZ table)
		{
			ERZ result;
			if (table.Z())
			{
				ERZ inner = table.j();
				result = ElV.FlattenTable(inner);
			}
			else
			{
				result = new ERZ(table.e(), table.V(), table.x(), table.i(), null, null, table.t(), table.O(), table.f(), table.Y());
			}
			if (EVJ.j(table))
			{
				EIT<Eoo> joins = new EIT<Eoo>();
				if (table.VG())
				{
					joins.Add(table.L());
					Emw.gk(joins, table.L().R());
				}
				for (int index = 0; index < joins.M(); index++)
				{
					Eoo join = joins.w(index);
					ERZ joined = join.R();
					while (joined.Z())
					{
						joined = joined.j();
					}
					// The detached copy drops the joined table's own join and j(), so it is linked
					// only through the chain being built in result.
					ERZ detached = new ERZ(joined.e(), joined.V(), joined.x(), joined.i(), null, null, joined.t(), joined.O(), joined.f(), joined.Y());
					result = Ely.X(result, detached, join.g(), join.U(), join.x(), join.s());
				}
			}
			else
			{
				Eoo join = table.L();
				if (join == null)
				{
					// With no join there is nothing to append, so the bare copy is returned.
					return result;
				}
				result = Ely.X(result, join.R(), join.g(), join.U(), join.x(), join.s());
			}
			return result;
		}
	}
}

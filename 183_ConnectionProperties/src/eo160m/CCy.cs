/*
 * Wraps an inner CyJ and forwards almost every call to it. When there is no inner object, it
 * returns a neutral default instead: true, 0, an empty array or null. The constructor registers
 * the wrapper as the inner object's parent through oT. oM must run before od, J or H, because
 * those read the session stored in bho. J has logic of its own: it rewrites a query's aliases
 * through CCC in H, runs the query on the inner object, groups the result columns by table, and
 * wraps the results in CId with a CyZ resolver attached to the statement.
 */
using System;

namespace eo160m
{
	internal class CCy : CyJ, FF
	{
		protected internal FF E;
		protected internal CyJ m;
		protected internal Xo bho;
		public CCy(CyJ inner)
		{
			this.m = inner;
			if (this.m != null)
			{
				this.m.oT(this);
			}
		}
		public void oT(FF parent)
		{
			this.E = parent;
		}

		public FF iV()
		{
			FF result = this.E;
			return result;
		}

		/// <summary>
		/// Keeps the session cast to Xo and passes the same object to the inner one.
		/// </summary>
		public void oM(SF session)
		{
			this.bho = (Xo)session;
			if (this.m != null)
			{
				this.m.oM(session);
			}
		}

		public CAo od()
		{
			CAo result = this.bho.FR();
			return result;
		}

		public bool oG()
		{
			bool result;
			if (this.m != null)
			{
				result = this.m.oG();
			}
			else
			{
				result = true;
			}
			return result;
		}

		public void od(bool value)
		{
			if (this.m != null)
			{
				this.m.od(value);
			}
		}

		public void os()
		{
			if (this.m != null)
			{
				this.m.os();
			}
		}

		public void of()
		{
			if (this.m != null)
			{
				this.m.of();
			}
		}

		public void oX()
		{
			if (this.m != null)
			{
				this.m.oX();
			}
		}

		public int ow()
		{
			int result;
			if (this.m != null)
			{
				result = this.m.ow();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public void oG(int value)
		{
			if (this.m != null)
			{
				this.m.oG(value);
			}
		}

		public string[] oy()
		{
			string[] result;
			if (this.m != null)
			{
				result = this.m.oy();
			}
			else
			{
				result = new string[0];
			}
			return result;
		}

		public CAd[] os(string name)
		{
			CAd[] result;
			if (this.m != null)
			{
				result = this.m.os(name);
			}
			else
			{
				result = new CAd[0];
			}
			return result;
		}

		public CAv[] CC(string schema, string table)
		{
			CAv[] result;
			if (this.m != null)
			{
				result = this.m.CC(schema, table);
			}
			else
			{
				result = new CAv[0];
			}
			return result;
		}
		public CAv[] CT(string schema, string table)
		{
			CAv[] result;
			if (this.m != null)
			{
				result = this.m.CT(schema, table);
			}
			else
			{
				result = new CAv[0];
			}
			return result;
		}

		public CAI[] B(string catalog, string schema, string table)
		{
			CAI[] result;
			if (this.m != null)
			{
				result = this.m.B(catalog, schema, table);
			}
			else
			{
				result = new CAI[0];
			}
			return result;
		}

		public CAB[] CQ(string schema, string table)
		{
			CAB[] result;
			if (this.m != null)
			{
				result = this.m.CQ(schema, table);
			}
			else
			{
				result = new CAB[0];
			}
			return result;
		}

		public CAQ[] V(string catalog, string schema, string table)
		{
			CAQ[] result;
			if (this.m != null)
			{
				result = this.m.V(catalog, schema, table);
			}
			else
			{
				result = new CAQ[0];
			}
			return result;
		}

		public Fr of(CAK query)
		{
			Fr result;
			if (this.m != null)
			{
				result = this.m.of(query);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// The rewrite and the post-processing run only when the query's P() is non-null. Otherwise
		/// the inner results come back as they are.
		/// </summary>
		public Fr J(CAK query, CGr<CAA> columns, int flags)
		{
			CJH original = query.Eh();
			CJH rewritten = original;
			if (original.P() != null)
			{
				rewritten = this.H(original);
				// Fp.B runs on the rewritten query only when Zp.g(flags) is false, and it reads
				// the ClientSideFunctions property.
				if (!Zp.g(flags))
				{
					Fp.B(rewritten, columns, EBQ.j.N(CAm.ClientSideFunctions, new string[0]));
				}
				query = new CAK(rewritten, query.Ea());
			}
			Fr results = null;
			if (this.m != null)
			{
				results = this.m.J(query, columns, flags);
			}
			CoC statement = original.D();
			CmI table = null;
			if (statement != null)
			{
				table = statement.ps();
			}
			// When there is no ps() table, a CmI with an empty name is used, so the name reads
			// below still have an object to call.
			if (table == null)
			{
				table = new CmI("");
			}
			if (original.P() != null)
			{
				// Groups result columns by table. The key is the column's g() value, replaced by
				// the main table name when empty or by the name of the table statement.pr resolves
				// it to, then lowercased. For example, a column with empty g() and main table
				// Orders lands under orders. A new ZW is also stored under the lowercased
				// InternalTableName attribute, so both keys reach the same object.
				ClW<string, ZW> tables = new ClW<string, ZW>();
				CAI[] resultColumns = results.@if();
				int num = 0;
				while (num < resultColumns.Length)
				{
					CAI column = resultColumns[num];
					string value = column.g();
					if (WI.pm(value))
					{
						value = table.c();
					}
					else
					{
						CmI source = statement.pr(value);
						if (source != null)
						{
							value = source.c();
						}
					}
					string key = value.ToLower();
					ZW info;
					if (tables.ContainsKey(key))
					{
						info = tables.K(key);
					}
					else
					{
						info = new ZW();
						tables.m(key, info);
						string internalName = column.c("InternalTableName");
						if (!WI.pm(internalName))
						{
							string internalKey = internalName.ToLower();
							tables.m(internalKey, info);
						}
					}
					info.A(column);
					num++;
				}
				// For a CmC, a new CJZ statement is built from the CmC's pf() and ps() parts, and
				// both original and rewritten then refer to it.
				if (original.P() is CmC)
				{
					CmC union = (CmC)original.P();
					CoU builder = CoU.F();
					builder.g(new CJZ((CCJ)null));
					builder.F(union.pf());
					builder.R(union.ps());
					original = rewritten = CJH.j(builder.W());
				}
				if (rewritten.P() != null && rewritten.P().e())
				{
					// The result of Fd.R replaces original only when it is not equal to it.
					CJH normalized = Fd.R(original, results);
					if (!normalized.Equals(original))
					{
						original = normalized;
					}
				}
				// The resolver collects functions and constants from the final statement. The CEA
				// context is built from that resolver, the main table's parts and the grouped
				// tables, and it is attached through pX before the results are wrapped.
				CyZ resolver = new CyZ(this.bho);
				resolver.F(original, tables);
				CEA functionContext = new CEA(this.bho, resolver, table.e(), table.l(), table.c(), tables);
				original.D().pX(functionContext);
				return new CId(results, original.D(), this.bho, EBQ.j.v(CAm.UseColumnAliases, false));
			}
			return results;
		}

		public void ou()
		{
			if (this.m != null)
			{
				this.m.ou();
			}
		}

		public void @or()
		{
			if (this.m != null)
			{
				this.m.@or();
			}
		}

		public void oB()
		{
			if (this.m != null)
			{
				this.m.oB();
			}
		}

		public CyJ oV()
		{
			CyJ result = this.m;
			return result;
		}

		/// <summary>
		/// Works on a pG copy, so the caller's query stays as it was unless the rewrite reports a
		/// change through m; in that case the copy is marked AliasesResolved and returned. Any
		/// exception during the rewrite is rethrown as HK with code FuncAliasContext.
		/// </summary>
		public CJH H(CJH query)
		{
			CJH copy = (CJH)query.pG();
			CCC rewriter = new CCC(copy, this.bho.iQ(), this.od());
			try
			{
				if (rewriter.m(copy))
				{
					CIS settings = new CIS();
					settings.m(CIX.AliasesResolved, true);
					copy.O(settings.I());
					return copy;
				}
			}
			catch (System.Exception ex)
			{
				throw new HK("FuncAliasContext", WI.Ax(ex));
			}
			return query;
		}

	}
}

/*
 * Checks a statement node by node. gm stores the table, extra clause and condition, and either
 * hands a mapped table to a uNJ or uNd analyzer or continues with the base checks. The visits gS,
 * gw, gT, gA and gP then either accept a node or call H(lXW.Partial) and L and return false. A
 * rejected comparison also passes the stored condition and extra clause to L.
 */
using System;

namespace dgp200P
{
	internal sealed class uNK : Ju
	{
		private lId table;

		private lTI extraClause;
		private lTI condition;

		protected internal override Jh gm(lIQ e)
		{
			table = e.UV();
			this.extraClause = e.C();
			this.condition = e.G();

			// An lIG statement ends at lXW.None before any other check.
			if (e is lIG)
			{
				return H(lXW.None);
			}

			// For a mapped table, table.i() decides between uNJ and uNd. Either analyzer's
			// exception is rethrown as a SystemException with Yvz.v(ex) as its message and the
			// original as its inner exception.
			if (uIK.o(table, bhq) != null)
			{
				if (table.i() != null)
				{
					uNJ nestedAnalyzer = new uNJ();
					nestedAnalyzer.Jr(bhq);
					try
					{
						return nestedAnalyzer.gU(new lXo(new lIr((lNM) e), 1));
					}
					catch (Exception ex)
					{
						throw new SystemException(Yvz.v(ex), ex);
					}
				}
				else
				{
					uNd rootAnalyzer = new uNd();
					rootAnalyzer.Jr(bhq);
					try
					{
						return rootAnalyzer.gU(new lXo(new lIr((lNM) e), 1));
					}
					catch (Exception ex)
					{
						throw new SystemException(Yvz.v(ex), ex);
					}
				}
			}

			try
			{
				// base.gm runs only when the NJ.wF check returns false. When it returns true or
				// throws, the method skips the base checks and returns H(lXW.Full).
				if (!NJ.wF(gY().hI(""), false))
				{
					return base.gm(e);
				}
			}
			catch (Exception)
			{
			}

			return H(lXW.Full);
		}

		protected internal override bool gS(lTE e)
		{

			if (e is lru && lEl.t(e.s()))
			{
				lru function = (lru) e;
				
				lTI firstArgument = function.D().u(0);

				if (firstArgument is lEN || firstArgument is lru)
				{
					H(lXW.Partial);
					L(e);
					return false;
				}

				if (firstArgument is lrh)
				{
					lrh column = (lrh) firstArgument;
					// The separator is '.' unless bhq supplies PeriodsSeparator, and only its
					// first character reaches uru.e.
					string separator = ".";
					if (bhq != null)
					{
						separator = NJ.wY(bhq.hI("PeriodsSeparator"), ".");
					}

					if (uru.e(column.s(), separator[0]))
					{
						H(lXW.Partial);
						L(e);
						return false;
					}

				}
			}

			return base.gS(e);
		}
		
		protected internal override bool gw(lTI node)
		{
			if (!(node is lTo))
			{
				return base.gw(node);
			}

			lTo comparison = (lTo) node;
			lTI left;
			lTI right;
			left = comparison.i();
			right = comparison.u();
			// A function on the left is accepted when its NJ.ig name equals, by NJ.wP, any entry
			// in uru.u or uru.F; no column checks follow.
			if (left is lru)
			{
				string functionName = NJ.ig(((lru) left).s());

				bool known = false;
				foreach (string name in uru.u)
				{
					if (NJ.wP(name, functionName))
					{
						known = true;
					}
				}

				foreach (string name in uru.F)
				{
					if (NJ.wP(name, functionName))
					{
						known = true;
					}
				}

				if (!known)
				{
					H(lXW.Partial);
					L(comparison);
					if (this.condition != null)
					{
						L(this.condition);
					}
					if (extraClause != null)
					{
						L(extraClause);
					}
					return false;
				}
				return true;
			}

			// A column on the right, or a non-column on the left, rejects the comparison before
			// any catalog lookup.
			if (right is lrh)
			{
				H(lXW.Partial);
				L(comparison);
				if (condition != null)
				{
					L(condition);
				}
				if (extraClause != null)
				{
					L(extraClause);
				}
				return false;
			}

			if (!(left is lrh))
			{
				H(lXW.Partial);
				L(comparison);
				if (condition != null)
				{
					L(condition);
				}
				if (extraClause != null)
				{
					L(extraClause);
				}
				return false;
			}

			lrh column = (lrh) left;
			laK columnInfo = null;
			// A null bhq, or any exception from the lookup, leaves columnInfo null, and that
			// rejects the comparison.
			if (bhq != null)
			{
				try
				{
					// The database is table.t() when set, else the bhq value; the name passed to
					// WN.x is column.Yb().v() when the column names a table, else table.v().
					string databaseName = (table.t() != null) ? table.t() : bhq.hI("database");

					Xd catalog = WN.x(bhq, null, databaseName,
						column.Yb() == null ? table.v() : column.Yb().v());

					columnInfo = catalog.t(column.s());
				}
				catch (Exception)
				{
				}
			}

			if (columnInfo == null)
			{
				H(lXW.Partial);
				L(comparison);
				if (condition != null)
				{
					L(condition);
				}
				if (extraClause != null)
				{
					L(extraClause);
				}
				return false;
			}

			bool supported = true;
			bool isObjectId = NJ.wP(uuG.x(7), columnInfo.IY()) ||
				NJ.wP(uuG.x(7), columnInfo.Ub("other:datasourcedatatype"));

			// Operators other than Like and the four ordering ones are accepted once the column is
			// found, and so is In unless its right side is an lIv.
			if (comparison.L() == lhz.Like)
			{
				// Like is kept only when o() is 16, isObjectId is false and uuG.W rejects IY().
				if (!((columnInfo.o() == 16) && !isObjectId && !uuG.W(columnInfo.IY())))
				{
					supported = false;
				}
			}
			else if (comparison.L() == lhz.Less || comparison.L() == lhz.LessOrEqual || comparison.L() == lhz.GreaterOrEqual || comparison.L() == lhz.Greater)
			{
				// Ordering comparisons need o() among 6, 7, 8, 11, 12, 15 and 16, or isObjectId
				// true.
				if (!(columnInfo.o() == 8 || columnInfo.o() == 11 || columnInfo.o() == 12 || columnInfo.o() == 15 ||
					columnInfo.o() == 7 || columnInfo.o() == 6 || columnInfo.o() == 16 || isObjectId))
				{
					supported = false;
				}
			}
			else if ((comparison.L() == lhz.In) && (right is lIv))
			{
				supported = false;
			}

			if (supported)
			{
				return true;
			}

			H(lXW.Partial);
			L(comparison);
			if (this.condition != null)
			{
				L(this.condition);
			}
			if (extraClause != null)
			{
				L(extraClause);
			}
			return false;
		}
		
		protected internal override bool gT(lId e)
		{
			// An lId with Av() is accepted only when uIK.o finds a mapping and e.i().W().At()
			// holds.
			if (e.Av())
			{
				uIK mapping = uIK.o(e, bhq);
				if (mapping != null && e.i().W().At())
				{
					return true;
				}

				H(lXW.Partial);
				L(e);
				return false;
			}

			return base.gT(e);

		}

		protected internal override bool gA(lTI i)
		{
			if (!(i is lrh))
			{
				H(lXW.Partial);
				L(i);
				return false;
			}

			return base.gA(i);
		}
		
		protected internal override bool gP(lIh e)
		{
			lTI criteria = e.G();

			if (criteria is lru)
			{
				H(lXW.Partial);
				L(e);
				return false;
			}
			return (base.gP(e));
		}
	}
}

/*
 * Moves parts of join conditions into WHERE for a select whose joins are all INTERSECT and whose
 * table's join EKI.k rejects. After the EmT visitor runs, MoveJoinConditions walks the join chain.
 * ExtractConditions strips from each join the comparisons that EQs.o rejects, the chain is rebuilt
 * around the trimmed joins, and the removed parts are ANDed onto the existing WHERE. The columns
 * then pass through a shared EZc rewriter given the table's name. Single-element arrays let the
 * helpers hand back both a new table and a new WHERE.
 */
using System;
using System.Collections.Generic;

namespace sx230X
{
	internal sealed class EQU : Epm
	{
		/// <summary>
		/// One instance serves every statement; L is called with each statement's alias before its
		/// columns are rewritten.
		/// </summary>
		private EZc columnRewriter = new EZc();

		public EQU(Epm parent, IList<Exception> errors)
			: base(parent, errors)
		{
		}

		public override void wy(EII statement, KJ context)
		{
			if (!(statement is ERh))
			{
				return;
			}
			if (statement is ERI)
			{
				wy(((ERI)statement).t(), context);
				wy(((ERI)statement).a(), context);
				return;
			}
			ERF select = (ERF)statement;
			EmT visitor = new EmT(this, N, context);
			select.BZ(visitor);
			EIZ<EvW> columns = select.lK();
			Eva where = select.lc();
			ERR table = select.lF();
			EIZ<Ega> joins = select.TT();
			// Stays true when there are no joins or every join is INTERSECT; the first join of
			// another type stops the scan.
			bool allMatch = true;
			if (joins != null)
			{
				EvE<Ega> joinEnumerator = joins.t();
				try
				{
					while (joinEnumerator.MoveNext())
					{
						Ega join = joinEnumerator.get_Current();
						if (join.P() != EIE.INTERSECT)
						{
							allMatch = false;
							break;
						}
					}
				}
				finally
				{
					if (joinEnumerator != null)
					{
						((IDisposable)joinEnumerator).Dispose();
					}
				}
			}
			if (allMatch && table != null && !EKI.k(table.L()))
			{
				ERR[] tableHolder = new ERR[1] { table };
				Eva[] whereHolder = new Eva[1] { where };
				MoveJoinConditions(tableHolder, whereHolder);
				ERR alias = new ERR(table.E());
				columnRewriter.L(alias);
				// Only columns that come back as a different object are written back into the
				// list.
				for (int i = 0; i < columns.a(); i++)
				{
					EvW column = columns.o(i);
					EvW rewritten = (EvW)EQs.g(column, null, columnRewriter);
					if (column != rewritten)
					{
						columns.u(i, rewritten);
					}
				}
				select.SR(columns);
				select.Sq(whereHolder[0]);
				select.Sw(tableHolder[0]);
			}
		}

		private static void MoveJoinConditions(ERR[] tableHolder, Eva[] whereHolder)
		{
			ERR first = tableHolder[0];
			ERR result = tableHolder[0];
			Eva originalWhere = whereHolder[0];
			// Cleared so ExtractConditions collects only the parts moved out of joins; the
			// original WHERE is added back at the end.
			whereHolder[0] = null;
			ERR current = first;
			TdQ<ERR> rebuilt = new TdQ<ERR>();
			Ega join = current.L();
			while (join != null)
			{
				Eva condition = join.Y();
				if (!EQs.o(condition))
				{
					Eva[] conditionHolder = new Eva[1] { condition };
					ExtractConditions(conditionHolder, whereHolder);
					join = new Ega(join.P(), join.a(), conditionHolder[0], join.W(), join.h());
				}
				// Each copy still points at the old next table through its join, and the loop
				// below relinks the copies. The last table has no join, so it is never copied and
				// stays the original object.
				current = new ERR(current.m(), current.r(), current.s(), current.E(), join, current.o(), current.Q(), current.P(), current.Ax(), current.AA());
				rebuilt.Add(current);
				current = join.a();
				join = current.L();
			}
			if (rebuilt.m() > 0)
			{
				result = rebuilt.W(0);
				// Example with tables A, B and C: the walk yields [A', B'], with A' pointing at B
				// and B' at C. Index 1 is the last, so next is B' and A' is rebuilt to point at
				// B'. C is still reached unchanged through B'.
				for (int index = rebuilt.m() - 1; index >= 1; index--)
				{
					ERR next = index == rebuilt.m() - 1 ? rebuilt.W(index) : result;
					ERR previous = rebuilt.W(index - 1);
					Ega previousJoin = previous.L();
					previous = new ERR(previous.m(), previous.r(), previous.s(), previous.E(), new Ega(previousJoin.P(), next, previousJoin.Y(), previousJoin.W(), previousJoin.h()), previous.o(), previous.Q(), previous.P(), previous.Ax(), previous.AA());
					result = previous;
				}
			}
			tableHolder[0] = result;
			// With an original WHERE W and moved parts M the result is (W AND M). Without W, the
			// moved parts alone, possibly null, become the WHERE.
			if (originalWhere != null)
			{
				if (whereHolder[0] != null)
				{
					whereHolder[0] = new Evh(originalWhere, EgJ.UNION, whereHolder[0]);
				}
				else
				{
					whereHolder[0] = originalWhere;
				}
			}
		}

		/// <summary>
		/// Splits EgJ.UNION (AND) nodes of a condition tree: comparisons that EQs.o rejects move to WHERE, the rest
		/// stays on the join. A node with any other operator stays whole. If both sides of a split node are removed,
		/// the result is null.
		/// </summary>
		private static void ExtractConditions(Eva[] conditionHolder, Eva[] whereHolder)
		{
			Eva condition = conditionHolder[0];
			Eva remaining = conditionHolder[0];
			Eva originalWhere = whereHolder[0];
			Eva where = whereHolder[0];
			if (condition is Evh && ((Evh)condition).i() == EgJ.UNION)
			{
				Evh combined = (Evh)conditionHolder[0];
				Eva left = (Eva)combined.d();
				Eva[] leftHolder = new Eva[1] { left };
				// The flags record which side was recursed into; when neither was, the node is
				// kept as it came in.
				bool leftChanged = false;
				bool rightChanged = false;
				if (!EQs.o(left))
				{
					ExtractConditions(leftHolder, whereHolder);
					leftChanged = true;
				}
				Eva right = (Eva)combined.P();
				Eva[] rightHolder = new Eva[1] { right };
				if (!EQs.o(right))
				{
					ExtractConditions(rightHolder, whereHolder);
					rightChanged = true;
				}
				if (leftChanged || rightChanged)
				{
					if (leftHolder[0] != null && rightHolder[0] != null)
					{
						remaining = new Evh(leftHolder[0], combined.i(), rightHolder[0]);
						where = whereHolder[0];
					}
					else if (leftHolder[0] != null)
					{
						remaining = leftHolder[0];
						where = whereHolder[0];
					}
					else if (rightHolder[0] != null)
					{
						remaining = rightHolder[0];
						where = whereHolder[0];
					}
					else
					{
						remaining = null;
						where = whereHolder[0];
					}
				}
			}
			else if (condition is Evo)
			{
				Evo comparison = (Evo)condition;
				if (!EQs.o(comparison))
				{
					remaining = null;
					// Moved comparisons are appended on the right: moving x and then y from an
					// empty start gives (x AND y).
					if (where != null)
					{
						where = new Evh(originalWhere, EgJ.UNION, comparison);
					}
					else
					{
						where = comparison;
					}
				}
			}
			conditionHolder[0] = remaining;
			whereHolder[0] = where;
		}
	}
}

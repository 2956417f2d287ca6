/*
 * Defines three database descriptors and a set of rewriters that reshape parsed select trees in
 * place. Each JmH rewriter's VM splits a JCi into its two sides with recursive calls. For a plain
 * JCN select, most rewriters then run a JHP visitor and edit the select's columns, FROM, WHERE or
 * GROUP BY through its setters. Expression-level rewriters (JHW passed to JHo.EY, and the NU
 * overrides in JHS and JHi) return replacement nodes, and callers compare references to decide
 * whether to swap them in. JmZ adapts a qJ source to the JmV lookups that VM receives.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.AccessControl;
using System.Timers;
using System.Transactions;

namespace oto220r
{
	/// <summary>
	/// Ri returns a fresh instance rather than this, so each caller gets its own descriptor whose
	/// constructor has re-run Mu.
	/// </summary>
	internal sealed class JmX : JqH
	{
		public JmX() : base(null)
		{
			Mu(Jqb.o.I());
		}
		public override string Lz()
		{
			string a = "Sqlite";
			return a;
		}
		public override JqH Ri()
		{
			JqH a = new JmX();
			return a;
		}
	}
	/// <summary>
	/// Same shape as JmX, but it hands a new JqA to the base and registers Jqb.R.I().
	/// </summary>
	internal sealed class Jmg : JqH
	{
		public Jmg() : base(new JqA())
		{
			Mu(Jqb.R.I());
		}
		public override string Lz()
		{
			string a = "MySQL";
			return a;
		}
		public override JqH Ri()
		{
			JqH a = new Jmg();
			return a;
		}
	}
	internal sealed class Jmd : JqH
	{
		public Jmd() : base(new JqL())
		{
			Mu(Jqb.bxr.I());
		}
		public override string Lz()
		{
			string a = "Oracle";
			return a;
		}
		public override JqH Ri()
		{
			JqH a = new Jmd();
			return a;
		}
	}
	/// <summary>
	/// Pass-through adapter: each of the three lookups forwards catalog, schema and table unchanged
	/// to the matching qJ method and returns that array as is.
	/// </summary>
	internal sealed class JmZ : JmV
	{
		private qJ metadata;
		public JmZ(qJ source)
		{
			metadata = source;
		}
		public JXJ[] En(string catalog, string schema, string table)
		{
			JXJ[] result = metadata.TJ(catalog, schema, table);
			return result;
		}
		public Jgb[] Eg(string catalog, string schema, string table)
		{
			Jgb[] result = metadata.TB(catalog, schema, table);
			return result;
		}
		public Jgb[] EX(string catalog, string schema, string table)
		{
			Jgb[] result = metadata.Ta(catalog, schema, table);
			return result;
		}
	}
	/// <summary>
	/// Runs JHW over every output column of each select so that qualifying chains become CONCAT
	/// calls; only the column list is touched.
	/// </summary>
	internal sealed class JHA : JmH
	{
		private readonly JHW concatRewriter = new JHW();
		public JHA(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (!(statement is JCU))
			{
				return;
			}
			// A JCi holds two statements in Q() and I(); each side is rewritten on its own, and
			// the JCi itself has no column list to change.
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			Jqd<JoW> columns = statement.Lk();
			for (int i = 0; i < columns.H(); i++)
			{
				JoW column = statement.Lk().m(i);
				// A different reference from JHo.EY means JHW rewrote something, so only changed
				// entries are replaced in the list.
				JoW rewritten = (JoW)JHo.EY(column, null, concatRewriter);
				if (!ReferenceEquals(column, rewritten))
				{
					columns.d(i, rewritten);
				}
			}
			// The list is written back through MY even when no entry changed.
			statement.MY(columns);
		}
	}
	/// <summary>
	/// Flattens nested JFg nodes whose N() is kind 0 into one flat CONCAT function call.
	/// </summary>
	internal sealed class JHW : JHJ
	{
		public bool Vs(JoJ expression, JoJ parent)
		{
			// Passing a null list only tests whether the whole tree qualifies, without collecting
			// operands.
			bool result = CollectConcatOperands(expression, null);
			return result;
		}
		/// <summary>
		/// Works depth-first, left before right, so operands come out in source order; for example,
		/// ((a op b) op c) yields [a, b, c]. Returns false if any JFg in the chain has a nonzero
		/// kind, and operands added before that stay in the list.
		/// </summary>
		private bool CollectConcatOperands(JoJ expression, Jqd<JoJ> operands)
		{
			JFg binary;
			if (expression is JFX)
			{
				binary = (JFg)((JFX)expression).RM();
			}
			else if (expression is JFg)
			{
				binary = (JFg)expression;
			}
			else
			{
				return false;
			}
			if (binary.N() != (JFd)0)
			{
				return false;
			}
			bool leftResult = true;
			// Only JFg children are descended into; a JFX child is unwrapped only at the top call,
			// so deeper down it counts as a leaf operand.
			if (binary.w() is JFg)
			{
				leftResult = CollectConcatOperands(binary.w(), operands);
			}
			else if (operands != null)
			{
				operands.Add(binary.w());
			}
			bool rightResult = true;
			if (binary.O() is JFg)
			{
				rightResult = CollectConcatOperands(binary.O(), operands);
			}
			else if (operands != null)
			{
				operands.Add(binary.O());
			}
			return leftResult && rightResult;
		}
		/// <summary>
		/// 副問い合わせ内に MySQLではサポートしていないCONCAT演算子を含む場合は、
		/// 副問い合わせの外側も CONCAT関数に書き換える
		/// </summary>
		public JoJ VL(JoJ expression, JoJ parent)
		{
			// A wrapping JFX column is rewritten through its inner JFg, and the column is returned
			// unchanged when the inner expression is. When Rs() holds and the result is a Jog, the
			// Jog is rebuilt with column.r(), so that value survives the unwrap.
			if (expression is JFX)
			{
				JoW column = (JoW)expression;
				JFg inner = (JFg)column.RM();
				JoJ rewritten = VL(inner, column);
				if (ReferenceEquals(rewritten, inner))
				{
					return column;
				}
				if (column.Rs() && rewritten is Jog)
				{
					return new Jog(((Jog)rewritten).f(), column.r(), ((Jog)rewritten).A());
				}
				return rewritten;
			}
			Jqd<JoJ> operands = new Jqd<JoJ>();
			// A false result discards the partly filled list and leaves the expression as it was.
			if (!CollectConcatOperands(expression, operands))
			{
				return expression;
			}
			// Each collected operand goes through JHo.EY with this rewriter, so qualifying chains
			// inside operands become CONCAT calls before the outer call is built.
			for (int i = 0; i < operands.H(); i++)
			{
				JoJ operand = operands.m(i);
				JoJ rewrittenOperand = JHo.EY(operand, expression, this);
				if (!ReferenceEquals(rewrittenOperand, operand))
				{
					operands.d(i, rewrittenOperand);
				}
			}
			return new Jog("CONCAT", operands);
		}
	}
	/// <summary>
	/// Replaces COUNT columns whose argument is a DISTINCT function with one COUNT_DISTINCT call.
	/// The new call keeps the COUNT's r() and takes the DISTINCT's arguments.
	/// </summary>
	internal sealed class JHt : JmH
	{
		public JHt(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (!(statement is JCU))
			{
				return;
			}
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JCN select = (JCN)statement;
			JHP visitor = new JHP(this, Y, metadata);
			select.MX(visitor);
			// Nothing changes unless JKt.b accepts the column list.
			if (!JKt.b(select.Lk()))
			{
				return;
			}
			for (int i = 0; i < select.Lk().H(); i++)
			{
				JoW column = select.Lk().m(i);
				if (!(column is Jog) || !bo.NL("COUNT", column.f()))
				{
					continue;
				}
				Jog count = (Jog)column;
				// Only the first argument of COUNT is inspected, and m(0) expects COUNT to have at
				// least one.
				JoJ argument = count.A().m(0);
				if (!(argument is Jog))
				{
					continue;
				}
				Jog distinct = (Jog)argument;
				if (bo.NL("DISTINCT", distinct.f()))
				{
					Jog countDistinct = new Jog("COUNT_DISTINCT", count.r(), distinct.A());
					select.Lk().d(i, countDistinct);
				}
			}
		}
	}
	/// <summary>
	/// For selects whose joins are all type 3, moves ON conditions that fail JHo.t into WHERE. It
	/// then rewrites the column list with JKP bound to a table built from the original FROM.
	/// </summary>
	internal sealed class JHL : JmH
	{
		private JKP columnRewriter = new JKP();
		public JHL(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (!(statement is JCU))
			{
				return;
			}
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JCN select = (JCN)statement;
			JHP visitor = new JHP(this, Y, metadata);
			select.MX(visitor);
			Jqd<JoW> columns = select.Lk();
			Job where = select.LW();
			JCF from = select.LY();
			Jqd<JFS> joins = select.Ra();
			// A single join of any other type aborts the whole rewrite and leaves the statement
			// untouched.
			bool allInnerJoins = true;
			if (joins != null)
			{
				JqZ<JFS> iterator = joins.K();
				try
				{
					while (iterator.MoveNext())
					{
						JFS join = iterator.Current;
						if ((JiZ)3 != join.H())
						{
							allInnerJoins = false;
							break;
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}
			}
			if (!allInnerJoins)
			{
				return;
			}
			// Also returns when there is no FROM, or when JKt.j holds for the first table's join.
			if (from == null || JKt.j(from.Q()))
			{
				return;
			}
			// One-element arrays act as in/out parameters, because MoveJoinConditions replaces
			// both the FROM and the WHERE through them.
			JCF[] fromHolder = new JCF[1];
			fromHolder[0] = from;
			Job[] whereHolder = new Job[1];
			whereHolder[0] = where;
			MoveJoinConditions(fromHolder, whereHolder);
			// JKP receives a JCF built only from the original FROM's e(), before the rebuilt FROM
			// is set on the select.
			JCF rewrittenFrom = new JCF(from.e());
			columnRewriter.N(rewrittenFrom);
			for (int i = 0; i < columns.H(); i++)
			{
				JoW column = columns.m(i);
				JoW rewritten = (JoW)JHo.EY(column, null, columnRewriter);
				if (!ReferenceEquals(rewritten, column))
				{
					columns.d(i, rewritten);
				}
			}
			// The WHERE written back now holds the original WHERE plus any moved conditions.
			select.MY(columns);
			select.Mk(whereHolder[0]);
			select.Mz(fromHolder[0]);
		}
		/// <summary>
		/// Walks the join chain from the first table and copies each table with its trimmed join.
		/// It then relinks the copies back to front so each copy joins the next copy. Example: A
		/// join B join C gives items [A', B']; B' still joins the original C, and the loop makes A'
		/// join B'. With a single join there is one item and no relinking.
		/// </summary>
		private static void MoveJoinConditions(JCF[] fromHolder, Job[] whereHolder)
		{
			JCF current = fromHolder[0];
			JCF result = fromHolder[0];
			Job originalWhere = whereHolder[0];
			// The WHERE slot is cleared so that ExtractConditions collects only moved conditions;
			// the original WHERE is merged back at the end.
			whereHolder[0] = null;
			WdA<JCF> items = new WdA<JCF>();
			JFS join = current.Q();
			while (join != null)
			{
				Job condition = join.I();
				// A condition that passes JHo.t as a whole stays in ON untouched.
				if (!JHo.t(condition))
				{
					Job[] conditionHolder = new Job[1];
					conditionHolder[0] = condition;
					ExtractConditions(conditionHolder, whereHolder);
					join = new JFS(join.H(), join.Q(), conditionHolder[0], join.v(), join.y());
				}
				current = new JCF(current.A(), current.j(), current.t(), current.e(), join, current.O(), current.l(), current.v(), current.y(), current.Z());
				items.Add(current);
				// Advances to the join's right table; the chain ends at a table whose Q() is null,
				// and that last table is not added to items.
				current = join.Q();
				join = current.Q();
			}
			if (items.r() > 0)
			{
				result = items.v(0);
				for (int i = items.r() - 1; i >= 1; i--)
				{
					// The first pass uses the last item as is; later passes use the copy built in
					// the previous pass.
					JCF right = (i == items.r() - 1) ? items.v(i) : result;
					JCF left = items.v(i - 1);
					JFS leftJoin = left.Q();
					left = new JCF(left.A(), left.j(), left.t(), left.e(), new JFS(leftJoin.H(), right, leftJoin.I(), leftJoin.v(), leftJoin.y()), left.O(), left.l(), left.v(), left.y(), left.Z());
					result = left;
				}
			}
			fromHolder[0] = result;
			// The original WHERE becomes the left side of a (JFE)1 node over the moved conditions;
			// without an original WHERE, the moved conditions stand alone.
			if (originalWhere != null)
			{
				if (whereHolder[0] != null)
				{
					whereHolder[0] = new JoY(originalWhere, (JFE)1, whereHolder[0]);
				}
				else
				{
					whereHolder[0] = originalWhere;
				}
			}
		}
		/// <summary>
		/// Splits a condition in two through its AND nodes. Comparisons that fail JHo.t go to WHERE; the rest,
		/// including any OR node, stays in ON. A logical node whose two sides both move leaves a null ON condition.
		/// </summary>
		private static void ExtractConditions(Job[] conditionHolder, Job[] whereHolder)
		{
			Job condition = conditionHolder[0];
			Job remaining = conditionHolder[0];
			Job originalWhere = whereHolder[0];
			Job where = whereHolder[0];
			if (condition is JoY && ((JoY)condition).v() == (JFE)1)
			{
				JoY logical = (JoY)conditionHolder[0];
				Job left = (Job)logical.f();
				Job[] leftHolder = new Job[1];
				leftHolder[0] = left;
				bool leftChanged = false;
				bool rightChanged = false;
				if (!JHo.t(left))
				{
					ExtractConditions(leftHolder, whereHolder);
					leftChanged = true;
				}
				Job right = (Job)logical.S();
				Job[] rightHolder = new Job[1];
				rightHolder[0] = right;
				if (!JHo.t(right))
				{
					ExtractConditions(rightHolder, whereHolder);
					rightChanged = true;
				}
				// The node is rebuilt only when a side was processed. A side left null was moved
				// entirely, so the other side stands alone, and the WHERE is re-read because the
				// recursive calls extended it.
				if (leftChanged || rightChanged)
				{
					if (leftHolder[0] != null && rightHolder[0] != null)
					{
						remaining = new JoY(leftHolder[0], logical.v(), rightHolder[0]);
					}
					else if (leftHolder[0] != null)
					{
						remaining = leftHolder[0];
					}
					else if (rightHolder[0] != null)
					{
						remaining = rightHolder[0];
					}
					else
					{
						remaining = null;
					}
					where = whereHolder[0];
				}
			}
			else if (condition is JoE)
			{
				JoE comparison = (JoE)condition;
				if (!JHo.t(comparison))
				{
					remaining = null;
					// Each moved comparison is joined onto the WHERE collected so far, so moves
					// from both sides of a logical node accumulate.
					if (where != null)
					{
						where = new JoY(originalWhere, (JFE)1, comparison);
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
	/// <summary>
	/// Swaps the operands of a comparison whose N() is a JmW and whose l() is a JoV, mirroring the
	/// operator. Operators 2 and 4 trade places, as do 3 and 5, while 1 and 6 are kept; for
	/// example, JmW op-2 JoV becomes JoV op-4 JmW. Any other operator leaves the comparison as it
	/// was.
	/// </summary>
	internal sealed class JHS : NU
	{
		protected override Job pT(Job condition)
		{
			Job result = NormalizeComparison(condition);
			return result;
		}
		private static Job NormalizeComparison(Job condition)
		{
			Job result = condition;
			// Logical nodes are always rebuilt, even when neither side changed.
			if (condition is JoY)
			{
				JoY logical = (JoY)condition;
				JoJ left = logical.f();
				JoJ right = logical.S();
				if (left is Job)
				{
					left = NormalizeComparison((Job)left);
				}
				if (right is Job)
				{
					right = NormalizeComparison((Job)right);
				}
				result = new JoY(left, logical.v(), right);
			}
			else if (condition is JoE)
			{
				JoE comparison = (JoE)condition;
				if (comparison.l() is JoV && comparison.N() is JmW)
				{
					switch (comparison.y())
					{
					case (Jim)1:
						result = new JoE(comparison.l(), (Jim)1, comparison.N());
						break;
					case (Jim)2:
						result = new JoE(comparison.l(), (Jim)4, comparison.N());
						break;
					case (Jim)3:
						result = new JoE(comparison.l(), (Jim)5, comparison.N());
						break;
					case (Jim)4:
						result = new JoE(comparison.l(), (Jim)2, comparison.N());
						break;
					case (Jim)5:
						result = new JoE(comparison.l(), (Jim)3, comparison.N());
						break;
					case (Jim)6:
						result = new JoE(comparison.l(), (Jim)6, comparison.N());
						break;
					}
				}
			}
			return result;
		}
	}
	/// <summary>
	/// For a select with A() set and a FROM, replaces A() with a GROUP BY over the output columns.
	/// </summary>
	internal sealed class JHU : JmH
	{
		public JHU(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JHP visitor = new JHP(this, Y, metadata);
			statement.MX(visitor);
			// There is no JCU check here, so the cast expects every non-JCi statement to be a JCN.
			JCN select = (JCN)statement;
			if (select.LY() == null)
			{
				return;
			}
			JqZ<JoW> iterator;
			// When JKt.b accepts the columns, the original clauses move into an inner JCN used as
			// a derived table named by the original FROM's e(). The outer select lists a JoV per
			// inner r(), groups by those same objects, clears A() and drops its WHERE.
			if (select.A() && JKt.b(select.Lk()))
			{
				Jqd<JoW> outerColumns = new Jqd<JoW>();
				Jqd<JoW> innerColumns = new Jqd<JoW>();
				iterator = select.Lk().K();
				try
				{
					while (iterator.MoveNext())
					{
						JoW column = iterator.Current;
						innerColumns.Add(column);
						outerColumns.Add(new JoV(column.r()));
					}
				}
				finally
				{
					if (iterator != null)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}
				Jqd<JoJ> groupBy = new Jqd<JoJ>();
				iterator = outerColumns.K();
				try
				{
					while (iterator.MoveNext())
					{
						JoW column = iterator.Current;
						groupBy.Add(column);
					}
				}
				finally
				{
					if (iterator != null)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}
				JCN inner = new JCN(innerColumns, select.d(), select.LW(), select.RU(), select.RJ(), select.Ro(), select.LY(), ((JqF)select).I(), select.RB(), select.x(), select.G(), false, select.b());
				JCF derivedTable = new JCF((JCU)inner, select.LY().e());
				select.MY(outerColumns);
				select.w(groupBy, select.Ro());
				select.Mz(derivedTable);
				select.l(false);
				select.Mk(null);
			}
			else if (select.A() && 0 == select.RJ().H())
			{
				Jqd<JoJ> groupBy = select.RJ();
				iterator = select.Lk().K();
				try
				{
					while (iterator.MoveNext())
					{
						JoW column = iterator.Current;
						if (column.Rs())
						{
							groupBy.Add(new JoV(column.r()));
						}
						else
						{
							groupBy.Add(column);
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((System.IDisposable)iterator).Dispose();
					}
				}
				select.l(false);
				select.w(groupBy, select.Ro());
			}
		}
	}
	/// <summary>
	/// Gives a select that has no FROM a FROM on the table named #DUMMY, after the JHP visitor has
	/// run.
	/// </summary>
	internal sealed class JHb : JmH
	{
		private readonly static string DummyTableName = "#DUMMY";
		public JHb(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (!(statement is JCU))
			{
				return;
			}
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JHP visitor = new JHP(this, Y, metadata);
			statement.MX(visitor);
			JCN select = (JCN)statement;
			if (select.LY() != null)
			{
				return;
			}
			select.Mz(new JCF(JHb.DummyTableName));
		}
	}
	/// <summary>
	/// Moves WHERE predicates that link two tables into the ON conditions of a rebuilt chain of
	/// type-3 joins.
	/// </summary>
	internal sealed class JHY : JmH
	{
		public JHY(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JCN select = (JCN)statement;
			if (select.LY() == null)
			{
				return;
			}
			JHP visitor = new JHP(this, Y, metadata);
			select.MX(visitor);
			bool canRewrite = true;
			Jqd<JFS> joins = select.Ra();
			Jqd<JCF> tables = new Jqd<JCF>();
			JCF first = select.LY();
			// Every table is copied with its join and second link set to null, so the chain can be
			// rebuilt from scratch; existing ON conditions are kept in joinConditions by position.
			tables.Add(new JCF(first.A(), first.j(), first.t(), first.e(), (JFS)null, (JCF)null, first.l(), first.v(), first.y(), first.Z()));
			Jqd<Job> joinConditions = new Jqd<Job>();
			JqZ<JFS> joinIterator = joins.K();
			try
			{
				while (joinIterator.MoveNext())
				{
					JFS join = joinIterator.Current;
					// Only joins of type 3 or 5 whose right table fails AA() qualify; any other
					// join abandons the rewrite.
					if (!((join.H() == (JiZ)3 || join.H() == (JiZ)5) && !join.Q().AA()))
					{
						canRewrite = false;
						break;
					}
					JCF table = join.Q();
					tables.Add(new JCF(table.A(), table.j(), table.t(), table.e(), (JFS)null, (JCF)null, table.l(), table.v(), table.y(), table.Z()));
					joinConditions.Add(join.I());
				}
			}
			finally
			{
				if (joinIterator != null)
				{
					((System.IDisposable)joinIterator).Dispose();
				}
			}
			if (!canRewrite)
			{
				return;
			}
			Jqd<JoE> joinPredicates = new Jqd<JoE>();
			Jqd<Job> otherPredicates = new Jqd<Job>();
			// JHo.Ez splits the WHERE into JoE predicates and other predicates. At least two
			// tables and one JoE are needed to continue.
			JHo.Ez(statement.LW(), joinPredicates, otherPredicates);
			if (!(tables.H() >= 2 && joinPredicates.H() != 0))
			{
				return;
			}
			JCF from = tables.m(0);
			// For table i+1, the first predicate tying it to any of tables 0..i is taken, merged
			// with that join's ON via JHo.H, and joined as type 3, so type-5 joins come out as
			// type 3. Example: with A, B and C, C is matched against A first, then B.
			for (int i = 0; i < tables.H() - 1; i++)
			{
				Job joinCondition = joinConditions.m(i);
				Job condition = FindJoinPredicate(joinPredicates, 0, i, i + 1, tables);
				condition = (Job)JHo.H(joinCondition, condition);
				JCF right = tables.m(i + 1);
				from = JHo.g(from, right, (JiZ)3, false, false, condition);
			}
			Job where = null;
			// JoE predicates never taken are appended after the others, and all are folded left
			// into (JFE)1 nodes; an empty list leaves the WHERE null.
			for (int i = 0; i < joinPredicates.H(); i++)
			{
				otherPredicates.Add(joinPredicates.m(i));
			}
			JqZ<Job> predicateIterator = otherPredicates.K();
			try
			{
				while (predicateIterator.MoveNext())
				{
					Job predicate = predicateIterator.Current;
					if (where == null)
					{
						where = predicate;
					}
					else
					{
						where = new JoY(where, (JFE)1, predicate);
					}
				}
			}
			finally
			{
				if (predicateIterator != null)
				{
					((System.IDisposable)predicateIterator).Dispose();
				}
			}
			statement.Mz(from);
			statement.Mk(where);
		}
		/// <summary>
		/// 指定された範囲内で、Joinできる組合せを探す
		/// </summary>
		private JoE FindJoinPredicate(Jqd<JoE> predicates, int start, int end, int rightIndex, Jqd<JCF> tables)
		{
			JCF right = tables.m(rightIndex);
			// Tables are tried in index order, so a predicate involving the lowest-indexed table
			// wins.
			for (int i = start; i <= end; i++)
			{
				JoE predicate = TakeJoinPredicate(predicates, tables.m(i), right);
				if (predicate != null)
				{
					return predicate;
				}
			}
			return null;
		}
		/// <summary>
		/// onを比較して、同じテーブルを使用していたら削除する。
		/// </summary>
		private JoE TakeJoinPredicate(Jqd<JoE> predicates, JCF first, JCF second)
		{
			int found = -1;
			for (int i = 0; i < predicates.H(); i++)
			{
				// Both sides are cast to JoV, so every predicate in the list must compare two
				// columns. Tables are matched by e() in either order, and only the first match is
				// removed.
				JoV leftColumn = (JoV)predicates.m(i).N();
				JCF leftTable = leftColumn.RV();
				JoV rightColumn = (JoV)predicates.m(i).l();
				JCF rightTable = rightColumn.RV();
				if (bo.NL(leftTable.e(), first.e()) && bo.NL(rightTable.e(), second.e()))
				{
					found = i;
					break;
				}
				if (bo.NL(leftTable.e(), second.e()) && bo.NL(rightTable.e(), first.e()))
				{
					found = i;
					break;
				}
			}
			JoE result = null;
			if (found != -1)
			{
				result = predicates.m(found);
				predicates.RemoveAt(found);
			}
			return result;
		}
	}
	/// <summary>
	/// Expands a FROM whose first join has type 2 into a JCi over two copies of the select, one
	/// with type-2 joins turned into type 0 and one into type 1. The JCi is wrapped as a derived
	/// table that the outer select reads through a JmL.
	/// </summary>
	internal sealed class JHN : JmH
	{
		/// <summary>
		/// The counter lives per instance, so derived tables built by one JHN get distinct aliases
		/// q0, q1 and so on.
		/// </summary>
		private int aliasCounter = 0;
		public JHN(JmH parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JCN select = (JCN)statement;
			if (select.LY() == null)
			{
				return;
			}
			JHP visitor = new JHP(this, Y, metadata);
			select.MX(visitor);
			// Only the first join's type is checked, but BuildJoinedFrom converts every type-2
			// join in the list.
			if (!(select.LY().Ai() && select.LY().Q().H() == (JiZ)2))
			{
				return;
			}
			Jqd<JFS> joins = select.Ra();
			JCF left = BuildJoinedFrom(select.LY(), joins, (JiZ)0);
			JCF right = BuildJoinedFrom(select.LY(), joins, (JiZ)1);
			JCi setOperation = new JCi(BuildSetOperand(left, select), statement.b());
			setOperation.S((Jmi)0);
			setOperation.r(BuildSetOperand(right, select));
			JCF derivedTable = new JCF((JCU)setOperation, "q" + (aliasCounter++));
			JmL allColumns = new JmL(new JCF(derivedTable.e()));
			Jqd<JoW> columns = new Jqd<JoW>();
			columns.Add(allColumns);
			select.MY(columns);
			select.Mz(derivedTable);
			// The outer select's other clauses are cleared because BuildSetOperand already copied
			// them into both operands.
			select.H(null);
			select.w(new Jqd<JoJ>(), false);
			select.Mk(null);
			select.sE(new Jqd<JFV>());
			((JCU)select).H(null);
			((JCU)select).K(null);
		}
		/// <summary>
		/// Retrieve a FROM phrase for intersect(ISCT) or except(EXCEPT) operation included in fs.
		/// </summary>
		/// <param name="cf">A select clause of left or right (When left cf then ISCT_LEFT, When right cf then ISCT_RIGHT)</param>
		/// <param name="fs">A join list with ISCT or EXCEPT.</param>
		/// <param name="isctType">ISCT_LEFT, ISCT_RIGHT or  ISCT</param>
		/// <returns>A FROM phrase for intersect(ISCT) or except(EXCEPT) operation.</returns>
		private JCF BuildJoinedFrom(JCF cf, Jqd<JFS> fs, JiZ isctType)
		{
			// The copy starts with no join; each join in fs is re-added in order through JHo.g,
			// keeping its condition.
			JCF result = new JCF(cf.C(), cf.t(), cf.e(), (JFS)null, cf.O(), cf.l(), cf.v(), cf.y(), cf.Z());
			JqZ<JFS> iterator = fs.K();
			try
			{
				while (iterator.MoveNext())
				{
					JFS join = iterator.Current;
					result = JHo.g(result, join.Q(), join.H() == (JiZ)2 ? isctType : join.H(),
						join.y(), join.v(), join.I());
				}
			}
			finally
			{
				if (iterator != null)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
			return result;
		}
		/// <summary>
		/// <para>Retrieve a selectClause of ISCT(INTERSECT) or EXCEPT operation from two selectClause.</para>
		/// </summary>
		/// <param name="from">left or right selectClause as FROM.</param>
		/// <param name="middle">middle selectClause to indicate ISCT or EXCEPT.</param>
		/// <returns>Selectclause of ISCT(INTERSECT) or EXCEPT operation.</returns>
		private JCN BuildSetOperand(JCF from, JCN middle)
		{
			// Both operands get the middle select's columns, d(), RJ()/Ro(), WHERE, x(), G() and
			// RU(), and differ only in their FROM.
			JCN result = new JCN((oJ)null);
			result.MY(middle.Lk());
			result.Mz(from);
			result.H(middle.d());
			result.w(middle.RJ(), middle.Ro());
			result.Mk(middle.LW());
			((JCU)result).H(middle.x());
			result.K(middle.G());
			result.sE(middle.RU());
			return result;
		}
	}
	/// <summary>
	/// Folds a select's list of FROM tables into one nested join of the configured type with no ON
	/// condition, once JKt.y accepts the select.
	/// </summary>
	internal sealed class JHE : JmH
	{
		private JiZ joinType;
		public JHE(JmH parent, System.Collections.Generic.IList<System.Exception> errors, JiZ type) : base(parent, errors)
		{
			joinType = type;
		}
		public override void VM(JqF statement, JmV metadata)
		{
			if (!(statement is JCU))
			{
				return;
			}
			if (statement is JCi)
			{
				VM(((JCi)statement).Q(), metadata);
				VM(((JCi)statement).I(), metadata);
				return;
			}
			JCN select = (JCN)statement;
			JHP visitor = new JHP(this, Y, metadata);
			select.MX(visitor);
			if (!JKt.y(select))
			{
				return;
			}
			Jqd<JCF> tables = select.r();
			Job where = statement.LW();
			JCF from = tables.m(tables.H() - 1);
			// Builds right to left. Example: tables A, B and C give B join C first; for types 0, 1
			// and 2, that joined right side is wrapped in a JCF with a null name before A joins
			// it, giving A join (B join C).
			for (int i = tables.H() - 1; i >= 1; i--)
			{
				JCF left = tables.m(i - 1);
				bool nestRight = joinType == (JiZ)0 || joinType == (JiZ)1 || joinType == (JiZ)2;
				if (from.Ai() && nestRight)
				{
					from = new JCF((string)null, from);
				}
				from = JHo.g(left, from, joinType, false, false, null);
			}
			// The FROM list is replaced by a single entry, and the WHERE is set back unchanged.
			Jqd<JCF> result = new Jqd<JCF>();
			result.Add(from);
			select.K(result);
			select.Mk(where);
		}
	}
	/// <summary>
	/// Simplifies conditions by folding constant comparisons into JmW values and pruning logical
	/// nodes that have a constant side; a null result drops the condition from its parent node.
	/// </summary>
	internal sealed class JHi : NU
	{
		/// <summary>
		/// A single shared instance returned by every branch that settles a condition to this
		/// value.
		/// </summary>
		private static Job FalseCondition = new JoE((JoJ)null, (Jim)9, (JoJ)null);
		protected override JoJ pT(JoJ expression)
		{
			JoJ result;
			if (expression is Job)
			{
				result = Simplify(expression);
			}
			else
			{
				result = base.pT(expression);
			}
			return result;
		}
		protected override JoW pT(JoW column)
		{
			if (!(column is Jog))
			{
				return base.pT(column);
			}
			Jog function = (Jog)column;
			Jqd<JoJ> arguments = function.A();
			Jqd<JoJ> newArguments = new Jqd<JoJ>();
			bool changed = false;
			JqZ<JoJ> iterator = arguments.K();
			try
			{
				while (iterator.MoveNext())
				{
					JoJ argument = iterator.Current;
					// Recursion through pT reaches Simplify for Job arguments. A null result
					// counts as unchanged but is still stored in newArguments.
					JoJ rewritten = pT(argument);
					if (!ReferenceEquals(rewritten, argument) && rewritten != null)
					{
						changed = true;
					}
					newArguments.Add(rewritten);
				}
			}
			finally
			{
				if (iterator != null)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
			if (changed)
			{
				// The function is rebuilt only if some argument became a different non-null node;
				// otherwise the original column is returned.
				return new Jog(function.f(), function.r(), newArguments, function.Rs(), function.t());
			}
			return column;
		}
		protected override Job pT(Job condition)
		{
			JoJ simplified = Simplify(condition);
			Job result;
			// Simplify can return a non-Job, namely a comparison folded to a JmW. A constant that
			// fails u(true) becomes FalseCondition, while one that passes, or a null, yields null.
			if (simplified is Job)
			{
				result = (Job)simplified;
			}
			else if (simplified != null && !simplified.Rp().u(true))
			{
				result = JHi.FalseCondition;
			}
			else
			{
				result = null;
			}
			return result;
		}
		private JoJ Simplify(JoJ expression)
		{
			JoJ result = expression;
			if (expression is JoY)
			{
				JoY logical = (JoY)expression;
				JoJ left = logical.f();
				JoJ right = logical.S();
				// For (JFE)1, a constant side that passes u(true) leaves only the simplified other
				// side, and one that fails settles the node to FalseCondition. Without constants,
				// both sides are simplified and a null side is dropped.
				if ((JFE)1 == logical.v())
				{
					if (left.RE())
					{
						if (left.Rp().u(true))
						{
							result = Simplify(right);
						}
						else
						{
							result = JHi.FalseCondition;
						}
					}
					else if (right.RE())
					{
						if (right.Rp().u(true))
						{
							result = Simplify(left);
						}
						else
						{
							result = JHi.FalseCondition;
						}
					}
					else
					{
						JoJ newLeft = Simplify(left);
						JoJ newRight = Simplify(right);
						if (newLeft != null && newRight != null)
						{
							result = new JoY(newLeft, (JFE)1, newRight);
						}
						else if (newLeft != null)
						{
							result = newLeft;
						}
						else
						{
							result = newRight;
						}
					}
				}
				else if ((JFE)2 == logical.v())
				{
					if (left.RE())
					{
						if (left.Rp().u(false))
						{
							result = null;
						}
						else
						{
							result = Simplify(right);
						}
					}
					else if (right.RE())
					{
						if (right.Rp().u(false))
						{
							result = null;
						}
						else
						{
							result = Simplify(left);
						}
					}
					else
					{
						JoJ newLeft = Simplify(left);
						JoJ newRight = Simplify(right);
						if (newLeft != null && newRight != null)
						{
							result = new JoY(newLeft, (JFE)2, newRight);
						}
						else if (newLeft != null)
						{
							result = newLeft;
						}
						else if (newRight != null)
						{
							result = newRight;
						}
						else
						{
							result = null;
						}
					}
				}
			}
			else if (expression is Joq)
			{
				Joq negation = (Joq)expression;
				JoJ operand = negation.r();
				// A constant operand gives FalseCondition when it passes u(true) and null
				// otherwise. A non-constant operand that simplifies to null leaves the original
				// negation in place.
				if (operand.RE())
				{
					if (operand.Rp().u(true))
					{
						result = JHi.FalseCondition;
					}
					else
					{
						result = null;
					}
				}
				else
				{
					JoJ simplified = Simplify(operand);
					if (!ReferenceEquals(simplified, operand) && simplified != null)
					{
						result = new Joq(simplified);
					}
				}
			}
			else if (expression is JoE)
			{
				JoE comparison = (JoE)expression;
				JoJ left = comparison.N();
				JoJ right = comparison.l();
				// Operands go through the virtual pT, so function arguments and nested conditions
				// are simplified first; the comparison is rebuilt only if either side changed.
				JoJ newLeft = pT(left);
				JoJ newRight = pT(right);
				if (!(ReferenceEquals(left, newLeft) && ReferenceEquals(right, newRight)))
				{
					comparison = new JoE(newLeft, comparison.y(), newRight);
					result = comparison;
				}
				// A comparison that RE() reports as constant is folded into a JmW of its Rp()
				// value, which pT(Job) then maps to FalseCondition or null.
				if (comparison.RE())
				{
					JmJ value = comparison.Rp();
					result = new JmW(value);
				}
			}
			return result;
		}
	}
}

/*
 * Expands common table expressions by walking a statement tree. A table reference whose name
 * matches a WITH definition gets that definition's query, and a union-shaped definition is wrapped
 * in NamedSource with a flag saying whether it refers to itself. CteScope keeps a stack with one
 * frame of definitions per statement being rewritten, pushed and popped around each
 * RewriteStatement call. recursionMarks tracks queries that are being expanded, so a
 * self-reference stops the expansion instead of looping. A frame flag, set by aggregate keyword
 * functions or non-plain selects in a union's second branch, passes up to enclosing frames and
 * makes a self-referencing definition throw.
 */
using System;
using System.Collections.Generic;
namespace QueryEngine
{
	internal sealed class CteRewriter : ColumnResolverBase
	{
		/// <summary>
		/// Keys are queries in the middle of expansion: the value is 0 on entry and becomes 1 when
		/// the same query is met again inside its own expansion.
		/// </summary>
		private SyncHashtable<ColumnSet, int> recursionMarks = new SyncHashtable<ColumnSet, int>();
		public CteRewriter(ExecutableCommand command, ICommandFactory factory)
		: base(command, factory)
		{
		}
		/// <summary>
		/// Rewriting a union builds a new object, so the mark must follow it; otherwise the lookup
		/// by the rewritten query in RewriteTable's finally block would miss it.
		/// </summary>
		private void MoveRecursionMark(ColumnSet source, ColumnSet target)
		{
			if (this.recursionMarks.ContainsKey(source))
			{
				int mark = this.recursionMarks.Get(source);
				this.recursionMarks.Put(target, mark);
				this.recursionMarks.Remove(source);
			}
		}
		private Expr RewriteExpr(Expr expr, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			if (expr is Expression)
			{
				expr = this.RewriteColumnExpression((Expression)expr, scope, inRecursivePart);
			}
			else if (expr is GroupingNode)
			{
				expr = new GroupingNode(this.RewriteStatement(((GroupingNode)expr).M(), scope, inRecursivePart));
			}
			return expr;
		}
		private TableInfo CopyTable(TableInfo table, ProjectionItem join, TableInfo next, ColumnSet query)
		{
			return new TableInfo(table.I(), table.V(), table.A(), table.C(), join, next, query, table.B(), table.Iw(), table.II());
		}
		/// <summary>
		/// Keeps the table's join and next link but takes the name and the query from the CTE
		/// definition.
		/// </summary>
		private TableInfo ApplyCte(TableInfo table, ColumnSpan cte)
		{
			return new TableInfo(table.I(), table.V(), cte.W(), table.C(), table.R(), table.H(), cte.O(), table.B(), table.Iw(), table.II());
		}
		/// <summary>
		/// Returns the same instance when nothing references a CTE, and RewriteColumns relies on
		/// that to leave list entries untouched.
		/// </summary>
		private Expression RewriteColumnExpression(Expression expr, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			// An aggregate keyword function inside a union's second branch flags the current
			// frame, and RewriteTable checks that flag later.
			if (inRecursivePart && expr is AggregateTerm)
			{
				AggregateTerm function = (AggregateTerm)expr;
				if (SelectPlanBuilder.IsKeyword(function.e()))
				{
					scope.MarkRecursive();
				}
			}
			if (expr.fv() == null)
			{
				return expr;
			}
			string tableName = expr.fv().C();
			if (IdentifierUtil.IsBlank(tableName))
			{
				return expr;
			}
			ColumnSpan cte = scope.FindCte(tableName.ToLower());
			if (cte == null)
			{
				return expr;
			}
			if (expr is ProjectionClause)
			{
				TableInfo table = this.RewriteTable(expr.fv(), scope, inRecursivePart);
				expr = new ProjectionClause(this.ApplyCte(table, cte));
			}
			else if (expr is ColumnExpression)
			{
				TableInfo table = this.RewriteTable(expr.fv(), scope, inRecursivePart);
				expr = new ColumnExpression(this.ApplyCte(table, cte), expr.e(), expr.n(), expr.fG(), expr.ma());
			}
			else if (expr is AggregateTerm)
			{
				// Arguments are replaced inside the existing list rather than by building a new
				// term.
				NodeList<Expr> arguments = ((AggregateTerm)expr).V();
				for (int i = 0; i < arguments.fv(); i++)
				{
					Expr argument = this.RewriteExpr(arguments.A(i), scope, inRecursivePart);
					arguments.V(i, argument);
				}
			}
			else if (expr is ColumnReference)
			{
				Expr inner = this.RewriteExpr(expr.fZ(), scope, inRecursivePart);
				expr = new ColumnReference(expr.n(), expr.ma(), (GroupingNode)inner);
			}
			return expr;
		}
		private void RewriteColumns(NodeList<Expression> columns, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			for (int i = 0; i < columns.fv(); i++)
			{
				Expression original = columns.A(i);
				Expression rewritten = this.RewriteColumnExpression(original, scope, inRecursivePart);
				if (!object.ReferenceEquals(original, rewritten))
				{
					columns.V(i, rewritten);
				}
			}
		}
		private ColumnSet RewriteStatement(ColumnSet statement, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			// Other statement kinds, and null, yield null.
			if (!(statement is JoinStatement) && !(statement is IAliasedSource))
			{
				return null;
			}
			// The statement's own WITH list forms a new frame. The finally block pops it even when
			// rewriting throws, which keeps the stack balanced.
			scope.EnterScope(statement.F());
			try
			{
				if (statement is IAliasedSource)
				{
					return this.RewriteUnion((IAliasedSource)statement, scope, inRecursivePart);
				}
				return this.RewriteSelect((JoinStatement)statement, scope, inRecursivePart);
			}
			finally
			{
				scope.LeaveScope();
			}
		}
		private ColumnSet RewriteUnion(IAliasedSource source, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			ColumnSet top = this.RewriteStatement(source.I(), scope, inRecursivePart);
			// The second branch is always rewritten as the recursive part, whatever the caller's
			// flag.
			ColumnSet bottom = this.RewriteStatement(source.U(), scope, true);
			IAliasedSource union = new IAliasedSource(top, source.C());
			union.O(source.e());
			union.F(source.W());
			union.U(source.O());
			union.C(((ColumnSet)source).U());
			union.S(source.Y());
			union.e(bottom);
			union.g(source.A());
			union.ca(source.my());
			this.MoveRecursionMark(source, union);
			return union;
		}
		private ProjectionItem RewriteJoin(ProjectionItem join, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			if (join == null)
			{
				return null;
			}
			TableInfo table = join.U();
			return new ProjectionItem(join.O(), this.RewriteTable(table, scope, inRecursivePart), join.S(), join.F(), join.B());
		}
		/// <summary>
		/// Rewrites the join, the rest of the chain and any subquery, but unlike RewriteTable it
		/// does not look up the table's own name as a CTE.
		/// </summary>
		private TableInfo RewriteTableChain(TableInfo table, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			if (table == null)
			{
				return null;
			}
			return new TableInfo(table.I(), table.V(), table.A(), table.C(), this.RewriteJoin(table.R(), scope, inRecursivePart), this.RewriteTableChain(table.H(), scope, inRecursivePart), this.RewriteStatement(table.L(), scope, inRecursivePart), table.B(), table.Iw(), table.II());
		}
		/// <summary>
		/// Example: t is defined as a union whose second branch reads t. The outer reference finds
		/// t, marks its union 0 and rewrites it. The inner reference finds the union already
		/// marked, sets the mark to 1 and keeps its table with no query. Back outside, the mark
		/// reads 1, so the rewritten union is wrapped as NamedSource(t, true), or an exception is
		/// thrown if the frame is flagged.
		/// </summary>
		private TableInfo RewriteTable(TableInfo table, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			string key = table.A().ToLower();
			ColumnSpan cte = scope.FindCte(key);
			ProjectionItem join = this.RewriteJoin(table.R(), scope, inRecursivePart);
			bool hasRecursiveReference = false;
			ColumnSet query = cte == null ? table.L() : cte.O();
			if (query != null)
			{
				if (this.recursionMarks.ContainsKey(query))
				{
					this.recursionMarks.Put(query, 1);
					cte = null;
					query = null;
				}
				else
				{
					try
					{
						this.recursionMarks.Put(query, 0);
						query = this.RewriteStatement(query, scope, inRecursivePart);
					}
					finally
					{
						hasRecursiveReference = this.recursionMarks.Get(query) != 0;
						this.recursionMarks.Remove(query);
					}
				}
			}
			// Only union-shaped definitions are wrapped; a plain select definition is attached as
			// it is.
			if (cte != null && query is IAliasedSource)
			{
				string name = cte.W();
				if (hasRecursiveReference && scope.IsRecursive())
				{
					throw new Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE '" + name + "'.");
				}
				ColumnSet named = new NamedSource((IAliasedSource)query, name, hasRecursiveReference);
				this.MoveRecursionMark(query, named);
				query = named;
			}
			TableInfo next = this.RewriteTableChain(table.H(), scope, inRecursivePart);
			return this.CopyTable(table, join, next, query);
		}
		/// <summary>
		/// Unlike a union, the select is changed in place and the same instance is returned.
		/// </summary>
		private JoinStatement RewriteSelect(JoinStatement select, CteRewriter.CteScope scope, bool inRecursivePart)
		{
			TableInfo table = SelectPlanBuilder.AttachOrderingTerms(select.fu(), select);
			table = this.RewriteTable(table, scope, inRecursivePart);
			if (inRecursivePart)
			{
				// In the second branch, a select with Y() set or with a non-empty mh() list flags
				// the current frame.
				bool plain = select.Y() == null && (select.mh() == null || select.mh().fv() <= 0);
				if (!plain)
				{
					scope.MarkRecursive();
				}
			}
			select.cs(null);
			select.KP(table);
			this.RewriteColumns(select.fJ(), scope, inRecursivePart);
			return select;
		}
		protected override SourcePlan CreatePlan(BuildContext context, ExecutableCommand command, bool flag)
		{
			// The caller's flag is ignored; base planning always gets false.
			return base.CreatePlan(context, command, false);
		}
		/// <summary>
		/// Returns null when the statement has no WITH definitions or is neither a select nor a
		/// union. Each call starts with an empty scope.
		/// </summary>
		protected override ColumnSet ResolveSource(ExecutableCommand command)
		{
			ColumnSet statement = command.GetTable().C().S();
			NodeList<ColumnSpan> definitions = statement.F();
			if (definitions == null || definitions.fv() == 0)
			{
				return null;
			}
			ColumnSet result = null;
			if (statement is JoinStatement || statement is IAliasedSource)
			{
				result = this.RewriteStatement((ColumnSet)statement.fq(), new CteRewriter.CteScope(), false);
			}
			return result;
		}
		private sealed class CteScope
		{
			private FrameStack<CteRewriter.CteScope.CteFrame> frames = new FrameStack<CteRewriter.CteScope.CteFrame>();
			/// <summary>
			/// A name already visible in an enclosing frame throws as ambiguous. The new frame is
			/// not pushed yet, so names in this same list are not checked against each other.
			/// </summary>
			private void AddDefinitions(NodeList<ColumnSpan> definitions, SyncHashtable<string, ColumnSpan> target)
			{
				if (definitions == null)
				{
					return;
				}
				IExpressionEnumerator<ColumnSpan> enumerator = definitions.fr();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnSpan definition = enumerator.Current;
						string key = definition.W().ToLower();
						if (this.FindCte(key) != null)
						{
							throw new Exception("Ambiguous CTE definition with name '" + definition.W() + "'");
						}
						target.Put(key, definition);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			private void Push(CteRewriter.CteScope.CteFrame frame)
			{
				this.frames.S(frame);
			}
			private CteRewriter.CteScope.CteFrame Pop()
			{
				return this.frames.k();
			}
			private bool IsEmpty()
			{
				return this.frames.V() == 0;
			}
			private CteRewriter.CteScope.CteFrame Peek()
			{
				return this.frames.x();
			}
			public void EnterScope(NodeList<ColumnSpan> definitions)
			{
				CteRewriter.CteScope.CteFrame frame = new CteRewriter.CteScope.CteFrame();
				this.AddDefinitions(definitions, frame.definitions);
				this.Push(frame);
			}
			/// <summary>
			/// A flagged frame passes its flag to the frame below, so a flag set deep inside a
			/// definition reaches the statement that references it.
			/// </summary>
			public void LeaveScope()
			{
				CteRewriter.CteScope.CteFrame frame = this.Pop();
				if (!this.IsEmpty() && frame.hasRecursiveRef)
				{
					this.MarkRecursive();
				}
			}
			/// <summary>
			/// Searches from the innermost frame outward by popping frames into a temporary scope
			/// and then pushing them back, so the stack is unchanged afterwards. Returns the
			/// innermost match, or null if there is none.
			/// </summary>
			public ColumnSpan FindCte(string name)
			{
				CteRewriter.CteScope popped = new CteRewriter.CteScope();
				ColumnSpan found = null;
				while (!this.IsEmpty())
				{
					CteRewriter.CteScope.CteFrame frame = this.Peek();
					if (frame.definitions.ContainsKey(name))
					{
						found = frame.definitions.Get(name);
						break;
					}
					popped.Push(this.Pop());
				}
				while (!popped.IsEmpty())
				{
					this.Push(popped.Pop());
				}
				return found;
			}
			/// <summary>
			/// Both this and IsRecursive act on the top frame and assume the stack is not empty,
			/// which holds inside RewriteStatement.
			/// </summary>
			public void MarkRecursive()
			{
				this.Peek().hasRecursiveRef = true;
			}
			public bool IsRecursive()
			{
				return this.Peek().hasRecursiveRef;
			}
			private sealed class CteFrame
			{
				public bool hasRecursiveRef;
				public SyncHashtable<string, ColumnSpan> definitions = new SyncHashtable<string, ColumnSpan>();
			}
		}
	}
}

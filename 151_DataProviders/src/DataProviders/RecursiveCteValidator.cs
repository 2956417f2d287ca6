/*
 * Rejects a CTE whose own query both refers to the CTE by name and aggregates within the same
 * scope. CheckRecursiveTerm runs a fresh checker for each WITH entry, and the checker pushes one
 * state per query scope or set operation. HasGroupBy is set when a table reference matches the CTE
 * name case-insensitively. ContainsAggregate is set by reserved function calls or by the scope
 * clauses noted below. A popped state with both flags set throws.
 */
using System;
namespace DataProviders {
	internal sealed class RecursiveCteValidator {

		private sealed class RecursiveTermChecker : QueryRewriter {
			private readonly string cteName;
			private readonly StateStack<RecursiveCteValidator.RecursiveTermChecker.ValidationState> states;

			/* Methods */
			public RecursiveTermChecker(string cteName)
			{
				StateStack<RecursiveCteValidator.RecursiveTermChecker.ValidationState> stack = new StateStack<RecursiveCteValidator.RecursiveTermChecker.ValidationState>();
				this.states = stack;
				this.cteName = cteName;
			}
			protected override bool VisitNode(QueryNode node)
			{
				if (!(node is QueryScope) && !(node is SetOperation))
					return false;
				RecursiveCteValidator.RecursiveTermChecker.ValidationState state = new RecursiveCteValidator.RecursiveTermChecker.ValidationState();
				if (node is QueryScope) {
					QueryScope scope = (QueryScope) node;
					// A HAVING clause (GetWhere) or a non-empty GROUP BY (GetFilters) sets ContainsAggregate
					// for this scope.
					if (null != scope.GetWhere() || null != scope.GetFilters() && scope.GetFilters().GetCount() > 0)
						state.ContainsAggregate = true;
				}
				// Flags are kept per scope and are not merged into the parent, so a reference in
				// one subquery and an aggregate in another do not raise the error.
				this.states.Push(state);
				bool result = base.VisitNode(node);
				RecursiveCteValidator.RecursiveTermChecker.ValidationState finished = this.states.Pop();
				if (finished.HasGroupBy && finished.ContainsAggregate)
					throw new Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE \'" + this.cteName + "\'.");
				return result;
			}
			protected override TableReference RewriteQuerySpec(TableReference table)
			{
				// Relies on an enclosing scope's state already being on the stack.
				RecursiveCteValidator.RecursiveTermChecker.ValidationState state = this.states.Peek();
				state.HasGroupBy |= TextUtil.EqualsIgnoreCase(table.GetTableName(), this.cteName);
				TableReference result = base.RewriteQuerySpec(table);
				return result;
			}
			protected override ExprNode RewriteRelation(ExprNode node)
			{
				if (node is FuncCall) {
					FuncCall call = (FuncCall) node;
					RecursiveCteValidator.RecursiveTermChecker.ValidationState state = this.states.Peek();
					// QueryBinder.IsReservedFunction decides which names count; e.g. SELECT f(x)
					// FROM r, with f reserved, sets both flags in one scope and throws.
					state.ContainsAggregate |= QueryBinder.IsReservedFunction(call.GetName());
				}
				ExprNode result = base.RewriteRelation(node);
				return result;
			}
			private sealed class ValidationState {
				public bool ContainsAggregate;
				public bool HasGroupBy;

				/* Methods */
				public ValidationState()
				{
					this.ContainsAggregate = false;
					this.HasGroupBy = false;
				}
			}
		}
		public void CheckRecursiveTerm(ExprList<ColumnQualifier> definitions)
		{
			for (int i = 0; i < definitions.GetCount(); i = i + 1) {
				ColumnQualifier definition = definitions.Get(i);
				RecursiveCteValidator.RecursiveTermChecker checker = new RecursiveCteValidator.RecursiveTermChecker(definition.GetName());
				checker.VisitHolder(new ExecuteCommand(definition.GetQuery()));
			}
		}

		/* Methods */
		public RecursiveCteValidator()
		{
		}
	} /* class DataProviders.RecursiveCteValidator */
} /* Package DataProviders */

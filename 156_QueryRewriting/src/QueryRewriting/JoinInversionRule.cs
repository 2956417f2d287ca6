using System;
using EvdeFen.Sql;
namespace QueryRewriting {
	/// <summary>
	/// Swaps the two tables of a two-table join: operand order, join direction, wildcard operands,
	/// and the tables' join links.
	/// </summary>
	sealed class JoinInversionRule:SqlTreeRewriter {
		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="d">Join condition expression.</param>
		/// <param name="f">Columns equality expression that proves join dependence between the two tables.</param>
		/// <param name="g">Tracer.</param>
		public JoinInversionRule(QueryNode d,ModificationException f,IQueryTracer g) {
			g.TraceMarkedText("2-tables join inversion required to proceed with optimization.",LogLevel.Debug);
			JoinKeyPair i = (JoinKeyPair)f.GetPayload();
			left = i.GetLeftKey();
			right = i.GetRightKey();
			// Only a select node whose first table has the same name as the left key can be
			// inverted.
			if(!((d is SelectNode)&&(left!=null)&&(right!=null)&&(HaveSameName(d.Tv(),left)))) {
				throw ExceptionConverter.WrapRecord(new ErrorRecord("Internal join modification error."));
			}

			this.root = (SelectNode)d;
			}

		#endregion

		#region Local support
		// Compare table names.
		private static Boolean HaveSameName(SelectQuery d,SelectQuery f) {
			Boolean g = StringUtil.NamesEqual(d.GetName(),f.GetName());
			return g;
			}

		// Swap traversal direction.
		private JoinKind InvertJoinKind(JoinKind d) {
			if(d==JoinKind.Right) {
				return JoinKind.Left;
			}

			if(d==JoinKind.Left) {
				return JoinKind.Right;
			}

			// Inner and full joins keep their kind; any other kind cannot be inverted and raises
			// an error.
			if((d!=JoinKind.Full)&&(d!=JoinKind.Inner)) {
				throw ExceptionConverter.WrapRecord(new ErrorRecord("Internal join modification error."));
			}

			return d;
			}

		// Traverse join conditions tree and invert all join operands including
		// passed columns.
		private Boolean InvertOperands(ExpressionList<Expression2> d) {
			for(Int32 f=0;f<d.l();f++) {
				Expression2 g = (Expression2)d.t(f);
				SelectQuery h = g.TB();
				// Only unqualified "*" entries are swapped; each call handles one and returns, so
				// the caller loops until none are left.
				if((h!=null)||(!g.F().Equals("*"))) {
					continue;
				}

				// Invert the join expression operands (only one inversion allowed).
				WildcardExpression i = new WildcardExpression(this.right);
				WildcardExpression j = new WildcardExpression(this.left);
				d.c(f,j);
				d.S(f,i);
				return true;
			}

			return false;
			}

		/// <summary>
		/// Visit join condition expression fragments.
		/// </summary>
		/// <param name="d">Join condition expression.</param>
		/// <returns>Is to be processed further.</returns>
		protected override Boolean VisitNode(QueryNode d) {
			Boolean f = false;
			if((d is SelectNode)) {
				ExpressionList<SelectQuery> g = ((SelectNode)d).k();
				// Only the first two table operands are swapped; nodes with fewer are passed to
				// the base visitor.
				if(g.l() > 1) {
					SelectQuery h = (SelectQuery)g.t(0);
					SelectQuery i = (SelectQuery)g.t(1);
					g.c(0,i);
					g.c(1,h);
					f = true;
				}
			}

			if(!f) {
				f = base.VisitNode(d);
			}

			// Operand inversion runs only at the root, after its tables were swapped.
			if(f&&(d == this.root)) {
				ExpressionList<Expression2> j = this.root.Th();
				while (this.InvertOperands(j)) {
				}
			}

			return f;
			}

		/// <summary>
		/// Change join direction for the whole expression.
		/// </summary>
		/// <returns>New context node.</returns>
		protected override TableSource RewriteJoin(TableSource d) {
			if(d == null) {
				return null;
			}

			PredicateNode f = d.N();
			// Recurses along the chain through V(), inverting each link's kind while the other
			// parts are passed through unchanged.
			return new TableSource(this.InvertJoinKind(d.p()),this.RewriteJoin(d.V()),f,d.D(),d.A());
			}

		/// <summary>
		/// Modify join operands columns data.
		/// </summary>
		/// <param name="d">Columns data.</param>
		protected override SelectQuery RewriteTableSource(SelectQuery d) {
			// The left and right fields are updated to the rebuilt tables, so later checks compare
			// against the new objects.
			if((d==left)) {
				SelectQuery f = new SelectQuery.QueryBuilder(right).WithWhere(RewriteJoin(d.GetWhere())).Build();
				left = f;
				return f;
			}

			if(d==right) {
				SelectQuery g = new SelectQuery.QueryBuilder(left).WithWhere(RewriteJoin(d.GetWhere())).Build();
				right = g;
				return g;
				}
			return d;
			}
		#endregion

		#region Data members
		/// <summary>
		/// Join condition expression being fixed to.
		/// </summary>
		private SelectNode root;

		// Join operand tables being exchanged.
		private SelectQuery left;
		private SelectQuery right;
		#endregion
		}
}

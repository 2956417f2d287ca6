/*
 * Decides how far a parsed query request can be handled by checking it against feature flags read
 * from a result source, and returns a result state of Full, Partial or Bypass. SetContext must run
 * first: it stores the source and LoadFeatures turns its feature keys into the Allow* fields.
 * ValidateRequest then locks the instance and hands the request to Evaluate, which resets the
 * per-call fields and has ValidateQuery walk the statement's clauses. ValidateQuery sets the
 * shared result to Partial when a check fails. Along the way IsFunctionAllowed can add grouping
 * nodes to deferredNodes, which are attached to a Partial result.
 */
using System;

namespace QueryEngine
{
	internal class RestrictionValidator : ITransactionScope
	{
		/// <summary>
		/// The lock is needed because Evaluate and the checks write shared instance fields
		/// (CurrentRequest, result, deferredNodes). For a DataConnection source, the request is
		/// first narrowed by FilterColumnsByUsage using that connection's API-call columns.
		/// </summary>
		public virtual ITransactionState ValidateRequest(DbRequest f)
		{
			lock (this)
			{
				if (SchemaSource is DataConnection)
				{
					DataConnection connection = (DataConnection)SchemaSource;
					return this.Evaluate(DbUtilities.FilterColumnsByUsage(f, connection.GetApiCallColumns()));
				}
				return this.Evaluate(f);
			}
		}

		/// <summary>
		/// Ignores the request and always returns a fresh Bypass result.
		/// </summary>
		public virtual ITransactionState CreateSuccessResult(DbRequest f)
		{
			return new ValidationResult(EvaluationMode.Bypass);
		}
		
		/// <summary>
		/// Feature flags and FormulaLevel are computed only here, so a new source takes effect in
		/// the checks only after this call.
		/// </summary>
		public virtual void SetContext(IResultSource f)
		{
			SchemaSource = f;
			this.LoadFeatures();
		}
		
		public IResultSource GetContext()
		{
			return SchemaSource;
		}
		
		/// <summary>
		/// The starting state depends on the statement type: compound sources and simple selects
		/// begin as Bypass, and others keep the Full state set by Evaluate. A compound source also
		/// validates both of its parts recursively into the same result object. Each clause check
		/// after that can only move the state to Partial.
		/// </summary>
		protected internal virtual ITransactionState ValidateQuery(ColumnSet f)
		{
			if (f is IAliasedSource)
			{
				this.result.SetState(EvaluationMode.Bypass);
				IAliasedSource compound = (IAliasedSource)f;
				this.ValidateQuery(compound.I());
				this.ValidateQuery(compound.U());
			}
			else if (f is SimpleSelect)
			{
				this.result.SetState(EvaluationMode.Bypass);
			}

			// There is no break, so IsExpressionAllowed runs on every column even after one has
			// failed.
			using (IExpressionEnumerator<Expression> columns = f.fJ().fr())
			{
				while (columns.MoveNext())
				{
					if (!this.IsExpressionAllowed(columns.Current))
					{
						this.result.SetState(EvaluationMode.Partial);
					}
				}
			}

			// A join statement has every table checked. Otherwise the single table from fu() is
			// checked, and a null there passes.
			if (f is JoinStatement)
			{
				using (IExpressionEnumerator<TableInfo> tables = ((JoinStatement)f).H().fr())
				{
					while (tables.MoveNext())
					{
						if (!this.IsTableAllowed(tables.Current))
						{
							this.result.SetState(EvaluationMode.Partial);
						}
					}
				}
			}
			else
			{
				if (!this.IsTableAllowed(f.fu()))
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			NodeList<ProjectionItem> joins = f.ms();
			if (joins != null)
			{
				using (IExpressionEnumerator<ProjectionItem> items = joins.fr())
				{
					while (items.MoveNext())
					{
						if (!this.IsProjectionAllowed(items.Current))
						{
							this.result.SetState(EvaluationMode.Partial);
							// The state is already Partial, so the remaining items add nothing.
							break;
						}
					}
				}
			}

			if (f is JoinStatement)
			{
				NodeList<TableInfo> tables = ((JoinStatement)f).H();
				if (tables != null && tables.fv() > 1 && !AllowCommaJoins)
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			if (f.fw() != null)
			{
				// In PartialMode the clause forces Partial, and IsNodeAllowed runs only for its
				// side effect. Its result is discarded, but it can still add grouping nodes to
				// deferredNodes.
				if (StringUtil.Ay(RestrictionValidator.PartialMode, this.FormulaLevel))
				{
					this.result.SetState(EvaluationMode.Partial);
					this.IsNodeAllowed(f.fw());
				}
				else if (!this.IsNodeAllowed(f.fw()))
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			if (f.mh() != null)
			{
				using (IExpressionEnumerator<Expr> groups = f.mh().fr())
				{
					while (groups.MoveNext())
					{
						if (!this.IsGroupByAllowed(groups.Current))
						{
							this.result.SetState(EvaluationMode.Partial);
						}
					}
				}
			}

			if (f is JoinStatement)
			{
				// A null value from Y() is accepted by IsHavingAllowed.
				if (!this.IsHavingAllowed(((JoinStatement)f).Y()))
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			if (f.my() != null)
			{
				using (IExpressionEnumerator<OrderItem> orders = f.my().fr())
				{
					while (orders.MoveNext())
					{
						if (!this.IsOrderItemAllowed(orders.Current))
						{
							this.result.SetState(EvaluationMode.Partial);
						}
					}
				}
			}

			if (f.O() != null)
			{
				if (!this.IsLimitAllowed(f.O()))
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			if (f.U() != null)
			{
				Expr offset = f.U();
				int offsetValue = -1;
				if (offset.fX())
				{
					MarkerStyle value = offset.fr();
					try
					{
						offsetValue = value.e(-1);
					}
					catch (Exception)
					{
					}
				}
				// An offset of 0 never counts. A non-constant offset, or one whose read throws,
				// keeps offsetValue at -1 and is still checked.
				if (offsetValue != 0 && !this.IsOffsetAllowed(offset))
				{
					this.result.SetState(EvaluationMode.Partial);
				}
			}

			// Deferred nodes are attached only to a Partial result. Otherwise the list gathered
			// during the walk is not passed on.
			if (this.result.GetState() == EvaluationMode.Partial)
			{
				this.result.SetFlaggedItems(deferredNodes);
			}
			this.result.SetAnnotations(annotations);
			return this.result;
		}
		
		/// <summary>
		/// Switches on the JoinKind from O() and returns the matching Allow* flag. Any kind not
		/// listed is rejected.
		/// </summary>
		protected internal virtual bool IsProjectionAllowed(ProjectionItem f)
		{
			switch (f.O())
			{
				case JoinKind.Left:
					return AllowLeftJoins;
				case JoinKind.Right:
					return AllowRightJoins;
				case JoinKind.Full:
					return this.AllowFullJoins;
				case JoinKind.Inner:
					return AllowInnerJoins;
				case JoinKind.Cross:
					return AllowCrossJoins;
				case JoinKind.Natural:
					return AllowNaturalJoins;
				case JoinKind.Comma:
					return AllowCommaJoins;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// For an aggregate, the name is first compared against each disabled function: COUNT and
		/// COUNT_BIG are both governed by AllowCount. Next, when a query handler exists for the
		/// current request, the function must resolve through FindFunction. A lookup that returns
		/// null, throws, or yields a CountFunctionName rejects it. Only nested aggregate arguments
		/// are checked, recursively. For example, SUM(AVG(x)) with AllowAvg false fails through the
		/// inner call.
		/// </summary>
		protected internal virtual bool IsExpressionAllowed(Expression f)
		{
			if (f is AggregateTerm)
			{
				string name = f.e();
				if (!this.AllowCount && (StringUtil.Ay("COUNT", name) || StringUtil.Ay("COUNT_BIG", name)))
				{
					return false;
				}
				if (!this.AllowAvg && StringUtil.Ay("AVG", name))
				{
					return false;
				}
				if (!this.AllowMax && StringUtil.Ay("MAX", name))
				{
					return false;
				}
				if (!this.AllowMin && StringUtil.Ay("MIN", name))
				{
					return false;
				}
				if (!this.AllowSum && StringUtil.Ay("SUM", name))
				{
					return false;
				}
				if (!this.AllowCountDistinct && StringUtil.Ay("COUNT_DISTINCT", name))
				{
					return false;
				}
				if (!this.AllowStdev && StringUtil.Ay("STDEV", name))
				{
					return false;
				}
				if (!this.AllowStdevp && StringUtil.Ay("STDEVP", name))
				{
					return false;
				}
				if (!this.AllowVar && StringUtil.Ay("VAR", name))
				{
					return false;
				}
				if (!this.AllowVarp && StringUtil.Ay("VARP", name))
				{
					return false;
				}
				if (this.SchemaSource != null)
				{
					ICommandFactory factory = this.SchemaSource.GetQueryHandler(this.CurrentRequest.C().U());
					if (factory != null)
					{
						FunctionResult function;
						try
						{
							function = factory.FindFunction(f.e(), 2, null);
						}
						catch (Exception)
						{
							function = null;
						}
						if (function == null || function is CountFunctionName)
						{
							return false;
						}
					}
				}
				using (IExpressionEnumerator<Expr> arguments = ((AggregateTerm)f).V().fr())
				{
					while (arguments.MoveNext())
					{
						Expr argument = arguments.Current;
						if (argument is AggregateTerm && !this.IsExpressionAllowed((AggregateTerm)argument))
						{
							return false;
						}
					}
				}
				return true;
			}
			// Unlike IsNodeAllowed, any expression type not matched below is rejected.
			if (f is ColumnReference)
			{
				return AllowSubqueries;
			}
			if (f is ColumnExpression)
			{
				return true;
			}
			if (f is ColumnExpr)
			{
				// Needs a DataConnection whose SupportsNamedParameters option is true. A missing
				// option counts as false.
				return SchemaSource is DataConnection && ((DataConnection)SchemaSource).GetOptionBool(ConnectionOption.SupportsNamedParameters, false);
			}
			return false;
		}
		
		/// <summary>
		/// A null table is allowed, which covers statements with no table. Any of IN(), IA() or
		/// IR() rejects the table, and otherwise the result is the negation of
		/// IdentifierValidator.g on A().
		/// </summary>
		protected internal virtual bool IsTableAllowed(TableInfo f)
		{
			if (f == null)
			{
				return true;
			}
			if (f.IN() || f.IA() || f.IR())
			{
				return false;
			}
			return !IdentifierValidator.g(f.A());
		}
		
		/// <summary>
		/// Both sides are evaluated before they are combined, without short-circuiting. This way
		/// grouping nodes on the right side are still deferred when the left side fails.
		/// </summary>
		protected internal virtual bool IsNodeAllowed(Expr f)
		{
			if (f is BinaryNode)
			{
				BinaryNode binary = (BinaryNode)f;
				bool left = this.IsNodeAllowed(binary.C());
				bool right = this.IsNodeAllowed(binary.W());
				return left && right;
			}
			if (f is NotExpr)
			{
				return this.IsNodeAllowed(((NotExpr)f).U());
			}
			if (f is LiteralNode)
			{
				return AllowSubqueries;
			}
			if (f is CastNode2)
			{
				if (((CastNode2)f).C().fu().IN())
				{
					return false;
				}
				return AllowSubqueries;
			}
			// Comparisons are inspected only in NoFormulaMode or when subqueries are disabled. In
			// every other case they pass.
			if (f is ComparisonNode)
			{
				if (StringUtil.Ay(RestrictionValidator.NoFormulaMode, this.FormulaLevel) || !AllowSubqueries)
				{
					ComparisonNode comparison = (ComparisonNode)f;
					bool left = this.IsFunctionAllowed(comparison.H());
					bool right = this.IsFunctionAllowed(comparison.I());
					return left && right;
				}
			}
			// Unmatched node types, and comparisons not inspected above, are allowed.
			return true;
		}
		
		/// <summary>
		/// Aggregates are examined only in NoFormulaMode. Their lookup follows the same rules as
		/// IsExpressionAllowed, but each argument goes through IsNodeAllowed. A grouping node is
		/// recorded through DeferNode when subqueries are disabled.
		/// </summary>
		protected internal virtual bool IsFunctionAllowed(Expr f)
		{
			if (f is AggregateTerm && StringUtil.Ay(RestrictionValidator.NoFormulaMode, this.FormulaLevel))
			{
				AggregateTerm function = (AggregateTerm)f;
				if (this.SchemaSource != null)
				{
					ICommandFactory factory = this.SchemaSource.GetQueryHandler(this.CurrentRequest.C().U());
					if (factory != null)
					{
						FunctionResult found = null;
						try
						{
							found = factory.FindFunction(function.e(), 2, null);
						}
						catch (Exception)
						{
							found = null;
						}
						if (found == null || found is CountFunctionName)
						{
							return false;
						}
					}
				}
				using (IExpressionEnumerator<Expr> arguments = function.V().fr())
				{
					while (arguments.MoveNext())
					{
						if (!this.IsNodeAllowed(arguments.Current))
						{
							return false;
						}
					}
				}
				return true;
			}
			if (f is GroupingNode)
			{
				if (!AllowSubqueries)
				{
					this.DeferNode(f);
				}
				return AllowSubqueries;
			}
			return true;
		}
		
		/// <summary>
		/// A missing clause passes. A present one needs AllowHaving and then a passing
		/// IsNodeAllowed over its tree.
		/// </summary>
		protected internal virtual bool IsHavingAllowed(CaptureFilter f)
		{
			if (f == null)
			{
				return true;
			}
			if (!this.AllowHaving)
			{
				return false;
			}
			return this.IsNodeAllowed(f);
		}
		
		protected internal virtual bool IsOrderItemAllowed(OrderItem f)
		{
			return this.AllowOrderBy;
		}
		
		protected internal virtual bool IsGroupByAllowed(Expr f)
		{
			return this.AllowGroupBy;
		}
		
		protected internal virtual bool IsLimitAllowed(Expr f)
		{
			return this.AllowLimit;
		}
		
		protected internal virtual bool IsOffsetAllowed(Expr f)
		{
			return this.AllowOffset;
		}
		
		/// <summary>
		/// A source that is not a DataConnection reports every feature as disabled, so LoadFeatures
		/// leaves all Allow* flags false.
		/// </summary>
		protected internal virtual bool IsFeatureEnabled(string f)
		{
			if (this.SchemaSource is DataConnection)
			{
				return ((DataConnection)this.SchemaSource).IsFeatureEnabled(f);
			}
			return false;
		}
		
		protected internal virtual string[] GetKeywords()
		{
			return ProviderInfo.GetSqlOperators();
		}
		
		/// <summary>
		/// The list is created lazily and accepts duplicates. Evaluate resets it to null for each
		/// request.
		/// </summary>
		protected internal void DeferNode(object f)
		{
			if (this.deferredNodes == null)
			{
				this.deferredNodes = new ItemList<object>();
			}
			this.deferredNodes.Add(f);
		}
		
		/// <summary>
		/// Resets the per-call fields before any check reads them. The statement is inspected only
		/// when W() equals 1. If the statement's U() is null the result is Bypass, and without an
		/// S() query the result is a fresh Full. A Full returned at the end is a new object, not
		/// the reset result.
		/// </summary>
		private ITransactionState Evaluate(DbRequest f)
		{
			this.CurrentRequest = f;
			this.result = new ValidationResult(EvaluationMode.Full);
			this.deferredNodes = null;
			if (f.W() == 1)
			{
				CommandParameter statement = f.C();
				if (statement.U() == null)
				{
					return new ValidationResult(EvaluationMode.Bypass);
				}
				if (statement.S() != null)
				{
					return this.ValidateQuery(statement.S());
				}
			}
			return new ValidationResult(EvaluationMode.Full);
		}
		
		private void LoadFeatures()
		{
			// The key "aggs" enables every aggregate flag except count distinct, which needs its
			// own key.
			bool f = this.IsFeatureEnabled("aggs");
			this.AllowCount = f || this.IsFeatureEnabled("count");
			this.AllowAvg = f || this.IsFeatureEnabled("avg");
			this.AllowMax = f || this.IsFeatureEnabled("max");
			this.AllowMin = f || this.IsFeatureEnabled("min");
			this.AllowSum = f || this.IsFeatureEnabled("sum");
			this.AllowCountDistinct = this.IsFeatureEnabled("countdistinct");
			this.AllowStdev = f || this.IsFeatureEnabled("stdev");
			this.AllowStdevp = f || this.IsFeatureEnabled("stdevp");
			this.AllowVar = f || this.IsFeatureEnabled("var");
			this.AllowVarp = f || this.IsFeatureEnabled("varp");
			// The key "joins" enables every join kind. "outerjoins" enables only left and right
			// joins, not full. For example, with outerjoins on and joins and fulljoins off, Left
			// and Right are allowed but Full is not.
			bool h = this.IsFeatureEnabled("joins");
			bool i = this.IsFeatureEnabled("outerjoins");
			this.AllowLeftJoins = h || i || this.IsFeatureEnabled("leftjoins");
			this.AllowRightJoins = h || i || this.IsFeatureEnabled("rightjoins");
			this.AllowFullJoins = h || this.IsFeatureEnabled("fulljoins");
			this.AllowInnerJoins = h || this.IsFeatureEnabled("innerjoins");
			this.AllowCrossJoins = h || this.IsFeatureEnabled("crossjoins");
			this.AllowNaturalJoins = h || this.IsFeatureEnabled("natualjoins");
			this.AllowCommaJoins = h || this.IsFeatureEnabled("commajoins");
			this.AllowSubqueries = this.IsFeatureEnabled("subqueries");
			this.AllowHaving = this.IsFeatureEnabled("having");
			this.AllowOrderBy = this.IsFeatureEnabled("orderby");
			this.AllowGroupBy = this.IsFeatureEnabled("groupby");
			this.AllowLimit = this.IsFeatureEnabled("limit");
			this.AllowOffset = this.IsFeatureEnabled("offset");
			// PartialMode is passed as the fallback in both branches when the formula-support
			// option is read.
			if (this.SchemaSource is DataConnection)
			{
				this.FormulaLevel = ((DataConnection)this.SchemaSource).GetOptionTextOrDefault(ConnectionOption.FormulaSupport, RestrictionValidator.PartialMode);
			}
			else
			{
				this.FormulaLevel = OperationRegistry.OptionMap.T(ConnectionOption.FormulaSupport, RestrictionValidator.PartialMode);
			}
		}
		
		/// <summary>
		/// These mode strings are compared against FormulaLevel in the clause and function checks.
		/// </summary>
		public static string FullMode  = "Full";
		
		public static string PartialMode  = "Partial";
		
		public static string NoFormulaMode  = "NoFormula";
		
		/// <summary>
		/// The Allow* flags are filled by LoadFeatures and keep their false default until
		/// SetContext runs.
		/// </summary>
		protected bool AllowCount;
		
		protected bool AllowAvg;
		
		protected bool AllowMax;
		
		protected bool AllowMin;
		
		protected bool AllowSum;
		
		protected bool AllowCountDistinct;
		
		protected bool AllowStdev;
		
		protected bool AllowStdevp;
		
		protected bool AllowVar;
		
		protected bool AllowVarp;
		
		protected bool AllowLeftJoins;
		
		protected bool AllowRightJoins;
		
		protected bool AllowFullJoins;
		
		protected bool AllowInnerJoins;
		
		protected bool AllowCrossJoins;
		
		protected bool AllowNaturalJoins;
		
		protected bool AllowCommaJoins;
		
		protected bool AllowSubqueries;
		
		protected bool AllowHaving;
		
		protected bool AllowOrderBy;
		
		protected bool AllowGroupBy;
		
		protected bool AllowLimit;
		
		protected bool AllowOffset;
		
		/// <summary>
		/// Holds the formula-support setting that LoadFeatures reads from the source. It selects
		/// how the where clause, comparisons and aggregates are checked.
		/// </summary>
		protected string FormulaLevel;
		
		protected IResultSource SchemaSource;
		
		/// <summary>
		/// The expression checks read this to pick a query handler from the source. It is set by
		/// Evaluate for each request.
		/// </summary>
		protected DbRequest CurrentRequest;
		
		/// <summary>
		/// Replaced in each Evaluate call and shared across recursive ValidateQuery calls, so
		/// nested parts all write one state.
		/// </summary>
		private ValidationResult result;
		
		private ItemList<object> deferredNodes;
		
		private SyncHashtable<object, object> annotations;
	}
}

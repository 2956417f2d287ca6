/*
 * Decides which parts of a parsed query the current connection supports. SetContext loads one
 * Allow flag per feature from the connection, and the formula mode from option 129.
 * ValidateRequest then locks the instance and filters the request's columns when Context is a
 * DataConnection; Validate resets the per-pass fields before ValidateStatement walks the statement
 * clause by clause. Each rejected part raises the shared result's state to 2 or 1 and is listed
 * under an error code in errorsByCode, and comparisons in the where clause are probed by
 * validating small test queries to attach annotations. The returned ValidationResult holds
 * references to that pass's lists and maps.
 */
using System;

namespace QueryEngine
{
	internal class QueryValidator : ITransactionScope
	{
		/// <summary>
		/// Feature flags; all of them stay false until SetContext calls LoadFeatures.
		/// </summary>
		protected bool AllowCountAggregate;

		protected bool AllowAvgAggregate;

		protected bool AllowMaxAggregate;

		protected bool AllowMinAggregate;

		protected bool AllowSumAggregate;

		protected bool AllowCountDistinct;

		protected bool AllowStdevAggregate;

		protected bool AllowStdevpAggregate;

		protected bool AllowVarAggregate;

		protected bool AllowVarpAggregate;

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

		protected bool AllowNestedTables;

		protected bool AllowUnion;

		public static string FullMode = "Full";

		public static string PartialMode = "Partial";

		public static string NoFormulaMode = "NoFormula";

		/// <summary>
		/// Read in LoadFeatures with PartialMode as the default. Partial and NoFormula change how
		/// where clauses and comparisons are judged.
		/// </summary>
		protected string FormulaMode;

		/// <summary>
		/// Set by SetContext. IsFeatureEnabled and the ColumnExpr check answer false unless this is
		/// a DataConnection, and the function lookups are skipped when it is null.
		/// </summary>
		protected IResultSource Context;

		/// <summary>
		/// Request of the current pass, set by Validate; the function lookups and the probe table
		/// fallback read from it.
		/// </summary>
		protected DbRequest Request;

		/// <summary>
		/// Error lists keyed by code for the current pass. Validate replaces the map each time, so
		/// results returned earlier keep their own map.
		/// </summary>
		private SyncHashtable<IExecutionLevel, ItemList<object>> errorsByCode = new SyncHashtable<IExecutionLevel, ItemList<object>>();

		/// <summary>
		/// Non-null marker recorded under code 1 in Partial mode, so that code gets an entry and a
		/// flagged item even without a specific expression.
		/// </summary>
		public static object NullSentinel = new object();

		public static object ReservedSentinel = new object();

		/// <summary>
		/// Shared by the recursive ValidateStatement calls for union branches, so all branches add
		/// to one result.
		/// </summary>
		private ValidationResult result;

		/// <summary>
		/// Created on first use by TrackFlaggedItem; it stays null when nothing is flagged.
		/// </summary>
		private ItemList<object> flaggedItems;

		/// <summary>
		/// Created on the first AddAnnotation call; GetAnnotations returns null when no probe
		/// produced an annotation.
		/// </summary>
		private SyncHashtable<object, object> annotations;

		public virtual ITransactionState ValidateRequest(DbRequest request)
		{
			ITransactionState validation;
			DataConnection connection;
			object syncRoot = null;
			bool lockTaken = false;
			ITransactionState outcome;
			try
			{
				// Locking on the instance keeps two passes from sharing the per-pass fields that
				// Validate resets.
				System.Threading.Monitor.Enter(syncRoot = this, ref lockTaken);
				if (Context is DataConnection)
				{
					connection = (DataConnection)Context;
					// With a DataConnection, the request is first narrowed by
					// DbUtilities.FilterColumnsByUsage to the connection's API call columns.
					validation = Validate(DbUtilities.FilterColumnsByUsage(request, connection.GetApiCallColumns()));
				}
				else
				{
					validation = Validate(request);
				}
				outcome = validation;
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
			return outcome;
		}

		public virtual ITransactionState CreateSuccessResult(DbRequest request)
		{
			// Returns a fresh result in state 1 and ignores the request.
			ITransactionState validation = new ValidationResult((EvaluationMode)1);
			return validation;
		}

		public void SetContext(IResultSource context)
		{
			// The cast throws for a context that is not a DataConnection, while null passes.
			// LoadFeatures must run after Context is set, because every flag is read through it.
			Context = (DataConnection)context;
			this.LoadFeatures();
		}

		public IResultSource GetContext()
		{
			IResultSource context = Context;
			return context;
		}

		public SyncHashtable<object, object> GetAnnotations()
		{
			SyncHashtable<object, object> map = annotations;
			return map;
		}

		protected internal virtual ITransactionState ValidateStatement(ColumnSet statement)
		{
			IAliasedSource union;
			Expression column;
			TableInfo table;
			NodeList<ProjectionItem> joins;
			ProjectionItem join;
			NodeList<TableInfo> tables;
			Expr groupItem;
			OrderItem orderItem;
			Expr offset;
			int offsetValue;
			MarkerStyle offsetMarker;
			ITransactionState validation;
			if (statement is IAliasedSource)
			{
				union = (IAliasedSource)statement;
				// Both union branches are checked first, with the same result object and error
				// map, so their errors are merged before the union flag itself is tested.
				this.ValidateStatement(union.I());
				this.ValidateStatement(union.U());
				if (!this.IsUnionAllowed(union))
				{
					result.SetState((EvaluationMode)1);
					// A null item still creates the code's error list, which marks the code as
					// present without flagging anything.
					this.RecordError(null, (IExecutionLevel)9);
				}
			}
			else
			{
				if (statement is SimpleSelect)
				{
					// A SimpleSelect gets state 1, but the remaining clauses are still checked, so
					// further errors are collected in the same pass.
					result.SetState((EvaluationMode)1);
					this.RecordError(null, (IExecutionLevel)0);
				}
			}
			// Each select-list expression is checked on its own; a rejected column raises the
			// state only to 2 and is recorded under code 10.
			IExpressionEnumerator<Expression> columns = statement.fJ().fr();
			try
			{
				while (columns.MoveNext())
				{
					column = columns.Current;
					if (!this.IsAggregateAllowed(column))
					{
						result.SetState((EvaluationMode)2);
						this.RecordError(column, (IExecutionLevel)10);
					}
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable)columns).Dispose();
				}
			}
			// A JoinStatement checks every entry of its source list, while other statements check
			// only the single source from fu().
			if (statement is JoinStatement)
			{
				IExpressionEnumerator<TableInfo> sources = ((JoinStatement)statement).H().fr();
				try
				{
					while (sources.MoveNext())
					{
						table = sources.Current;
						if (!this.IsSourceAllowed(table))
						{
							result.SetState((EvaluationMode)1);
							this.RecordError(table, (IExecutionLevel)8);
						}
					}
				}
				finally
				{
					if (sources != null)
					{
						((IDisposable)sources).Dispose();
					}
				}
			}
			else
			{
				if (!this.IsSourceAllowed(statement.fu()))
				{
					result.SetState((EvaluationMode)1);
					this.RecordError(statement.fu(), (IExecutionLevel)8);
				}
			}
			joins = statement.ms();
			if (joins != null)
			{
				IExpressionEnumerator<ProjectionItem> joinItems = joins.fr();
				try
				{
					while (joinItems.MoveNext())
					{
						join = joinItems.Current;
						if (!this.IsJoinAllowed(join))
						{
							result.SetState((EvaluationMode)1);
							this.RecordError(join, (IExecutionLevel)2);
						}
					}
				}
				finally
				{
					if (joinItems != null)
					{
						((IDisposable)joinItems).Dispose();
					}
				}
			}
			if (statement is JoinStatement)
			{
				tables = ((JoinStatement)statement).H();
				// This flags a multi-table source list only when comma joins are not allowed.
				if (tables != null && tables.fv() > 1 && !this.AllowCommaJoins)
				{
					result.SetState((EvaluationMode)1);
					this.RecordError(tables, (IExecutionLevel)2);
				}
			}
			if (statement.fw() != null)
			{
				// Annotations are collected before the where clause is judged, whatever the
				// formula mode.
				this.CollectAnnotations(statement.fw());
				// In Partial mode the where clause always raises the state to at least 2, and its
				// check result is ignored; the check still runs for the items it flags. Code 1
				// gets NullSentinel only once per pass: a second union branch finds the code
				// already present and adds nothing.
				if (StringUtil.Ay(PartialMode, this.FormulaMode))
				{
					result.SetState((EvaluationMode)2);
					this.IsExpressionAllowed(statement.fw());
					if (!this.errorsByCode.ContainsKey((IExecutionLevel)1))
					{
						this.RecordError(NullSentinel, (IExecutionLevel)1);
					}
				}
				else
				{
					// In the other modes, a rejected where clause adds code 1 with no item, so
					// nothing is flagged for it beyond what the check itself tracked.
					if (!this.IsExpressionAllowed(statement.fw()))
					{
						result.SetState((EvaluationMode)2);
						this.RecordError(null, (IExecutionLevel)1);
					}
				}
			}
			if (statement.mh() != null)
			{
				IExpressionEnumerator<Expr> groupItems = statement.mh().fr();
				try
				{
					while (groupItems.MoveNext())
					{
						groupItem = groupItems.Current;
						if (!this.IsGroupByAllowed(groupItem))
						{
							result.SetState((EvaluationMode)2);
							this.RecordError(groupItem, (IExecutionLevel)3);
						}
					}
				}
				finally
				{
					if (groupItems != null)
					{
						((IDisposable)groupItems).Dispose();
					}
				}
			}
			// Only a JoinStatement carries a having clause here.
			if (statement is JoinStatement && ((JoinStatement)statement).Y() != null)
			{
				if (!this.IsHavingAllowed(((JoinStatement)statement).Y()))
				{
					result.SetState((EvaluationMode)2);
					this.RecordError(null, (IExecutionLevel)4);
				}
			}
			if (statement.my() != null)
			{
				IExpressionEnumerator<OrderItem> orderItems = statement.my().fr();
				try
				{
					while (orderItems.MoveNext())
					{
						orderItem = orderItems.Current;
						if (!this.IsOrderByAllowed(orderItem))
						{
							result.SetState((EvaluationMode)2);
							this.RecordError(orderItem, (IExecutionLevel)5);
						}
					}
				}
				finally
				{
					if (orderItems != null)
					{
						((IDisposable)orderItems).Dispose();
					}
				}
			}
			if (statement.O() != null)
			{
				if (!this.IsLimitAllowed(statement.O()))
				{
					result.SetState((EvaluationMode)2);
					this.RecordError(statement.O(), (IExecutionLevel)6);
				}
			}
			if (statement.U() != null)
			{
				offset = statement.U();
				offsetValue = -1;
				// The offset is only read when it is a literal value. Otherwise, or if reading it
				// throws, offsetValue stays -1 and is checked; only an offset of 0 never is.
				if (offset.fX())
				{
					offsetMarker = offset.fr();
					try
					{
						offsetValue = offsetMarker.e(-1);
					}
					catch (Exception)
					{
					}
				}
				if (offsetValue != 0 && !this.IsOffsetAllowed(offset))
				{
					result.SetState((EvaluationMode)2);
					this.RecordError(statement.U(), (IExecutionLevel)7);
				}
			}
			// Hook for subclasses, called after every built-in check and before the error lists
			// are attached. Errors it records through RecordError are included when the state is 1
			// or 2.
			this.OnStatementValidated(statement);
			// Flagged items and the error map are attached only when something raised the state;
			// annotations are attached in every case, possibly as null.
			if (result.GetState() == (EvaluationMode)2 || result.GetState() == (EvaluationMode)1)
			{
				result.SetFlaggedItems(flaggedItems);
				result.SetErrorsByCode(errorsByCode);
			}
			result.SetAnnotations(annotations);
			validation = result;
			return validation;
		}

		protected internal virtual bool IsJoinAllowed(ProjectionItem join)
		{
			bool allowed;
			// JoinKind values 0 to 6 each map to one flag; any other kind is rejected.
			switch (join.O())
			{
			case (JoinKind)0:
				allowed = AllowLeftJoins;
				break;
			case (JoinKind)1:
				allowed = AllowRightJoins;
				break;
			case (JoinKind)2:
				allowed = AllowFullJoins;
				break;
			case (JoinKind)3:
				allowed = this.AllowInnerJoins;
				break;
			case (JoinKind)4:
				allowed = AllowCrossJoins;
				break;
			case (JoinKind)5:
				allowed = this.AllowNaturalJoins;
				break;
			case (JoinKind)6:
				allowed = AllowCommaJoins;
				break;
			default:
				allowed = false;
				break;
			}
			return allowed;
		}

		protected internal virtual bool IsAggregateAllowed(Expression expression)
		{
			string functionName;
			string alias;
			if (expression is AggregateTerm)
			{
				functionName = expression.e();
				alias = expression.M();
				// COUNT and COUNT_BIG share one flag, while COUNT_DISTINCT has its own. A name
				// that matches none of these checks passes this stage.
				if (!this.AllowCountAggregate && (StringUtil.Ay("COUNT", functionName) || StringUtil.Ay("COUNT_BIG", functionName)))
				{
					return false;
				}
				if (!this.AllowAvgAggregate && StringUtil.Ay("AVG", functionName))
				{
					return false;
				}
				if (!this.AllowMaxAggregate && StringUtil.Ay("MAX", functionName))
				{
					return false;
				}
				if (!this.AllowMinAggregate && StringUtil.Ay("MIN", functionName))
				{
					return false;
				}
				if (!this.AllowSumAggregate && StringUtil.Ay("SUM", functionName))
				{
					return false;
				}
				if (!this.AllowCountDistinct && StringUtil.Ay("COUNT_DISTINCT", functionName))
				{
					return false;
				}
				if (!this.AllowStdevAggregate && StringUtil.Ay("STDEV", functionName))
				{
					return false;
				}
				if (!this.AllowStdevpAggregate && StringUtil.Ay("STDEVP", functionName))
				{
					return false;
				}
				if (!this.AllowVarAggregate && StringUtil.Ay("VAR", functionName))
				{
					return false;
				}
				if (!this.AllowVarpAggregate && StringUtil.Ay("VARP", functionName))
				{
					return false;
				}
				// With a context, the function must also be known to the handler for the current
				// request. A failed lookup, an exception or a CountFunctionName result rejects it,
				// even when the flag allows the name.
				if (Context != null)
				{
					ICommandFactory factory = Context.GetQueryHandler(Request.C().U());
					if (factory != null)
					{
						FunctionResult function;
						try
						{
							function = factory.FindFunction(expression.e(), 2, null);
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
				// Only arguments that are themselves AggregateTerm are checked, recursively; other
				// argument expressions are accepted here.
				IExpressionEnumerator<Expr> arguments = ((AggregateTerm)expression).V().fr();
				try
				{
					while (arguments.MoveNext())
					{
						Expr argument = arguments.Current;
						if (argument is AggregateTerm && !this.IsAggregateAllowed((Expression)argument))
						{
							return false;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return true;
			}
			// For other select items, ColumnReference follows AllowSubqueries, ColumnExpression
			// always passes, and AliasExpr and any unlisted node type are rejected.
			if (expression is ColumnReference)
			{
				bool allowed = this.AllowSubqueries;
				return allowed;
			}
			if (expression is ColumnExpression)
			{
				bool allowed = true;
				return allowed;
			}
			if (expression is ColumnExpr)
			{
				// Option 126 defaults to false when the connection does not set it, or when
				// Context is not a DataConnection.
				bool allowed = Context is DataConnection && ((DataConnection)Context).GetOptionBool((ConnectionOption)126, false);
				return allowed;
			}
			if (expression is AliasExpr)
			{
				bool allowed = false;
				return allowed;
			}
			bool fallback = false;
			return fallback;
		}

		protected internal virtual bool IsSourceAllowed(TableInfo source)
		{
			bool allowed;
			// Sources are rejected when IN() is true and nested tables are off, when IA() or IR()
			// is true, or when IdentifierValidator.g(A()) returns true, checked in that order.
			if (!this.AllowNestedTables && source.IN())
			{
				allowed = false;
			}
			else
			{
				if (source.IA())
				{
					allowed = false;
				}
				else
				{
					if (source.IR())
					{
						allowed = false;
					}
					else
					{
						if (IdentifierValidator.g(source.A()))
						{
							allowed = false;
						}
						else
						{
							allowed = true;
						}
					}
				}
			}
			return allowed;
		}

		protected internal virtual bool IsExpressionAllowed(Expr expression)
		{
			BinaryNode binary;
			bool leftAllowed;
			bool rightAllowed;
			// Both sides are evaluated before combining, so items flagged while checking the right
			// side are tracked even if the left side already failed.
			if (expression is BinaryNode)
			{
				binary = (BinaryNode)expression;
				leftAllowed = this.IsExpressionAllowed(binary.C());
				rightAllowed = this.IsExpressionAllowed(binary.W());
				if (leftAllowed && rightAllowed)
				{
					return true;
				}
				return false;
			}
			if (expression is NotExpr)
			{
				return this.IsExpressionAllowed(((NotExpr)expression).U());
			}
			if (expression is LiteralNode)
			{
				return this.AllowSubqueries;
			}
			// A cast node reaches a table through C().fu(). With nested tables off, it is rejected
			// when that table's IN() is true; otherwise the subquery flag decides.
			if (expression is CastNode2)
			{
				CastNode2 cast = (CastNode2)expression;
				if (!this.AllowNestedTables && cast.C().fu().IN())
				{
					return false;
				}
				return this.AllowSubqueries;
			}
			if (expression is ComparisonNode)
			{
				// Outside NoFormula mode, enabled subqueries accept the comparison without
				// inspecting it; otherwise both operands go through IsSubtreeAllowed. For example,
				// in Partial mode with subqueries off, a comparison with a GroupingNode operand
				// fails and that node is flagged.
				if (!StringUtil.Ay(NoFormulaMode, this.FormulaMode) && this.AllowSubqueries)
				{
					return true;
				}
				ComparisonNode comparison = (ComparisonNode)expression;
				leftAllowed = this.IsSubtreeAllowed(comparison.H());
				rightAllowed = this.IsSubtreeAllowed(comparison.I());
				if (leftAllowed && rightAllowed)
				{
					return true;
				}
				return false;
			}
			// Any other node type is rejected.
			return false;
		}

		/// <summary>
		/// Judges one comparison operand. Aggregates are inspected only in NoFormula mode: the same
		/// handler lookup as IsAggregateAllowed is applied, then IsExpressionAllowed runs on every
		/// argument. Outside that mode, and for any node that is neither an aggregate nor a
		/// GroupingNode, the operand passes.
		/// </summary>
		protected internal virtual bool IsSubtreeAllowed(Expr expression)
		{
			AggregateTerm function;
			if (expression is AggregateTerm && StringUtil.Ay(NoFormulaMode, this.FormulaMode))
			{
				function = (AggregateTerm)expression;
				if (Context != null)
				{
					ICommandFactory factory = Context.GetQueryHandler(Request.C().U());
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
				IExpressionEnumerator<Expr> arguments = function.V().fr();
				try
				{
					while (arguments.MoveNext())
					{
						Expr argument = arguments.Current;
						if (expression is AggregateTerm && !this.IsExpressionAllowed(argument))
						{
							return false;
						}
					}
				}
				finally
				{
					if (arguments != null)
					{
						((IDisposable)arguments).Dispose();
					}
				}
				return true;
			}
			if (expression is GroupingNode)
			{
				if (!this.AllowSubqueries)
				{
					// A rejected GroupingNode is flagged here directly, with no error code tied to
					// the node itself.
					this.TrackFlaggedItem(expression);
				}
				return this.AllowSubqueries;
			}
			return true;
		}

		/// <summary>
		/// Walks BinaryNode and NotExpr nodes down to comparisons. It probes those whose left side
		/// is a ColumnExpression and that either use comparison kind 12 with an ExprList on the
		/// right or are CastNode2 nodes.
		/// </summary>
		private void CollectAnnotations(Expr expression)
		{
			BinaryNode binary;
			NotExpr negation;
			ComparisonNode comparison;
			if (expression is BinaryNode)
			{
				binary = (BinaryNode)expression;
				this.CollectAnnotations(binary.C());
				this.CollectAnnotations(binary.W());
			}
			else
			{
				if (expression is NotExpr)
				{
					negation = (NotExpr)expression;
					this.CollectAnnotations(negation.U());
				}
				else
				{
					if (expression is ComparisonNode)
					{
						comparison = (ComparisonNode)expression;
						bool probe = (comparison.Q() == (CompareOp)12 && comparison.I() is ExprList || expression is CastNode2) && comparison.H() is ColumnExpression;
						if (probe)
						{
							TableInfo table = ((ColumnExpression)comparison.H()).fv();
							// A column without its own table falls back to the source of the
							// request's statement.
							if (table == null)
							{
								table = Request.C().S().fu();
							}
							object annotation = this.ProbeFormula(table, ((ComparisonNode)expression).p());
							if (annotation != null)
							{
								this.AddAnnotation(expression, annotation);
							}
						}
					}
				}
			}
		}

		protected internal virtual object ProbeFormula(TableInfo table, string columnName)
		{
			object probeResult;
			try
			{
				// RunProbe sets this option to true while its nested validation runs, so a probe
				// started from inside a probe returns null at once instead of recursing.
				if (StringUtil.Ax(Context.GetOptionString("__SkipExecutionTip"), false))
				{
					probeResult = null;
					return probeResult;
				}
				NodeList<Expression> columns = new NodeList<Expression>();
				ColumnExpression column = new ColumnExpression(table, columnName);
				columns.Add(column);
				// The first probe compares the column by kind 12 with a three-constant ExprList on
				// the same table. If it validates with state 0, there is nothing to annotate.
				Expr[] values = new Expr[3];
				values[0] = new BoolConstant((DataKind)2, "X");
				values[1] = new BoolConstant((DataKind)2, "Y");
				values[2] = new BoolConstant((DataKind)2, "Z");
				ExprList valueList = new ExprList(values);
				ComparisonNode inCondition = new ComparisonNode(column, (CompareOp)12, valueList);
				JoinStatement inQuery = new JoinStatement(columns, null, inCondition, null, null, false, table, null, false, null, null, false, null);
				if (this.RunProbe(inQuery).GetState() == (EvaluationMode)0)
				{
					probeResult = null;
					return probeResult;
				}
				ComparisonNode equalsCondition = new ComparisonNode(column, (CompareOp)1, new BoolConstant((DataKind)2, "X"));
				ColumnMetadataCollection metadata = DbUtilities.CreateTableInfo(Context, table.I(), table.V(), table.A());
				// The second probe, a kind 1 comparison with one constant, runs only if the column
				// exists in the table metadata and either Xy() is true or the wF check on Xh()
				// holds. Its acceptance yields a ParseState of kind 3 and value -1. If the first
				// probe is rejected and the second accepted, that ParseState is returned; if both
				// are rejected, the result is null.
				if (metadata.U(columnName) && (metadata.FindColumn(columnName).Xy() || !StringUtil.wF(metadata.FindColumn(columnName).Xh())))
				{
					JoinStatement equalsQuery = new JoinStatement(columns, null, equalsCondition, null, null, false, table, null, false, null, null, false, null);
					if (this.RunProbe(equalsQuery).GetState() == (EvaluationMode)0)
					{
						probeResult = new ParseState((ParseState.StateKind)3, -1);
						return probeResult;
					}
				}
			}
			catch (Exception)
			{
			}
			// Every path that finds no annotation, including any exception thrown during the
			// probes, returns null.
			probeResult = null;
			return probeResult;
		}

		private ITransactionState RunProbe(JoinStatement query)
		{
			ITransactionState probe;
			try
			{
				// The option is set back to "false" in finally, even if validation throws; it is
				// not restored to any earlier value.
				Context.SetOption("__SkipExecutionTip", "true");
				// Context must also be an ISessionContext here. The probe query is wrapped in a
				// request and validated by the command builder that the session creates.
				ITransactionScope validator = ((ISessionContext)Context).CreateCommandBuilder();
				probe = validator.ValidateRequest(new DbRequest(new CommandParameter(query), 1));
			}
			finally
			{
				Context.SetOption("__SkipExecutionTip", "false");
			}
			return probe;
		}

		protected internal virtual bool IsHavingAllowed(CaptureFilter having)
		{
			bool allowed;
			// A missing having clause passes. A present one is rejected outright when having is
			// off; otherwise it is judged like a where clause expression.
			if (having != null)
			{
				if (!this.AllowHaving)
				{
					bool denied = false;
					return denied;
				}
				bool checkedResult;
				return checkedResult = this.IsExpressionAllowed(having);
			}
			allowed = true;
			return allowed;
		}

		protected internal virtual bool IsOrderByAllowed(OrderItem item)
		{
			bool allowed = this.AllowOrderBy;
			return allowed;
		}

		protected internal virtual bool IsGroupByAllowed(Expr item)
		{
			bool allowed = this.AllowGroupBy;
			return allowed;
		}

		protected internal virtual bool IsLimitAllowed(Expr limit)
		{
			bool allowed = this.AllowLimit;
			return allowed;
		}

		protected internal virtual bool IsOffsetAllowed(Expr offset)
		{
			bool allowed = this.AllowOffset;
			return allowed;
		}

		protected internal virtual bool IsUnionAllowed(IAliasedSource union)
		{
			bool allowed = this.AllowUnion;
			return allowed;
		}

		protected internal virtual bool IsFeatureEnabled(string feature)
		{
			bool enabled;
			// Without a DataConnection context, every feature reads as disabled.
			if (Context is DataConnection)
			{
				enabled = ((DataConnection)Context).IsFeatureEnabled(feature);
			}
			else
			{
				enabled = false;
			}
			return enabled;
		}

		protected internal virtual string[] GetSupportedFeatures()
		{
			string[] operators = ProviderInfo.GetSqlOperators();
			return operators;
		}

		protected internal void RecordError(object item, IExecutionLevel kind)
		{
			ItemList<object> items;
			// A code's list is created on first use even for a null item. Only non-null items are
			// added to it and to flaggedItems, so an item that is also tracked elsewhere can
			// appear in flaggedItems more than once.
			if (!errorsByCode.ContainsKey(kind))
			{
				items = new ItemList<object>();
				errorsByCode.Put(kind, items);
			}
			else
			{
				items = errorsByCode.Get(kind);
			}
			if (item != null)
			{
				items.Add(item);
				this.TrackFlaggedItem(item);
			}
		}

		protected internal void TrackFlaggedItem(object item)
		{
			if (flaggedItems == null)
			{
				flaggedItems = new ItemList<object>();
			}
			flaggedItems.Add(item);
		}

		protected internal void AddAnnotation(object key, object value)
		{
			if (annotations == null)
			{
				annotations = new SyncHashtable<object, object>();
			}
			annotations.Put(key, value);
		}

		/// <summary>
		/// Resets the per-pass fields. errorsByCode and annotations start empty for each call on
		/// the same instance.
		/// </summary>
		private ITransactionState Validate(DbRequest request)
		{
			Request = request;
			result = new ValidationResult((EvaluationMode)0);
			flaggedItems = null;
			errorsByCode = new SyncHashtable<IExecutionLevel, ItemList<object>>();
			annotations = null;
			// Only requests whose W() is 1 are inspected. A command with a null U() gives a fresh
			// state-1 result, one with a statement from S() is fully validated, and every other
			// request returns state 0.
			if (request.W() == 1)
			{
				CommandParameter command = request.C();
				if (command.U() == null)
				{
					ITransactionState unsupported = new ValidationResult((EvaluationMode)1);
					return unsupported;
				}
				if (command.S() != null)
				{
					ITransactionState validated;
					return validated = this.ValidateStatement(command.S());
				}
			}
			ITransactionState supported = new ValidationResult((EvaluationMode)0);
			return supported;
		}

		private void LoadFeatures()
		{
			// The aggs feature enables every aggregate flag except COUNT_DISTINCT, which needs
			// countdistinct itself.
			bool aggregates = this.IsFeatureEnabled("aggs");
			this.AllowCountAggregate = (aggregates || this.IsFeatureEnabled("count"));
			this.AllowAvgAggregate = (aggregates || this.IsFeatureEnabled("avg"));
			this.AllowMaxAggregate = (aggregates || this.IsFeatureEnabled("max"));
			this.AllowMinAggregate = (aggregates || this.IsFeatureEnabled("min"));
			this.AllowSumAggregate = (aggregates || this.IsFeatureEnabled("sum"));
			this.AllowCountDistinct = this.IsFeatureEnabled("countdistinct");
			this.AllowStdevAggregate = (aggregates || this.IsFeatureEnabled("stdev"));
			this.AllowStdevpAggregate = (aggregates || this.IsFeatureEnabled("stdevp"));
			this.AllowVarAggregate = (aggregates || this.IsFeatureEnabled("var"));
			this.AllowVarpAggregate = (aggregates || this.IsFeatureEnabled("varp"));
			// The joins feature enables every join kind, while outerjoins enables only left and
			// right; for example, outerjoins alone gives left and right true and full false.
			bool joins = this.IsFeatureEnabled("joins");
			bool outerJoins = this.IsFeatureEnabled("outerjoins");
			this.AllowLeftJoins = (joins || outerJoins || this.IsFeatureEnabled("leftjoins"));
			this.AllowRightJoins = (joins || outerJoins || this.IsFeatureEnabled("rightjoins"));
			this.AllowFullJoins = (joins || this.IsFeatureEnabled("fulljoins"));
			this.AllowInnerJoins = (joins || this.IsFeatureEnabled("innerjoins"));
			this.AllowCrossJoins = (joins || this.IsFeatureEnabled("crossjoins"));
			this.AllowNaturalJoins = (joins || this.IsFeatureEnabled("natualjoins"));
			this.AllowCommaJoins = (joins || this.IsFeatureEnabled("commajoins"));
			this.AllowSubqueries = this.IsFeatureEnabled("subqueries");
			this.AllowUnion = this.IsFeatureEnabled("union");
			this.AllowHaving = this.IsFeatureEnabled("having");
			this.AllowOrderBy = this.IsFeatureEnabled("orderby");
			this.AllowGroupBy = this.IsFeatureEnabled("groupby");
			this.AllowLimit = this.IsFeatureEnabled("limit");
			this.AllowOffset = this.IsFeatureEnabled("offset");
			this.AllowNestedTables = this.IsFeatureEnabled("nestedtables");
			bool isConnection = this.Context is DataConnection;
			if (isConnection)
			{
				// Option 129 supplies the formula mode, defaulting to PartialMode; without a
				// DataConnection it comes from OperationRegistry.OptionMap instead.
				this.FormulaMode = ((DataConnection)this.Context).GetOptionTextOrDefault((ConnectionOption)129, PartialMode);
			}
			else
			{
				this.FormulaMode = OperationRegistry.OptionMap.T((ConnectionOption)129, PartialMode);
			}
		}

		protected internal virtual void OnStatementValidated(ColumnSet statement)
		{
		}
	}
}

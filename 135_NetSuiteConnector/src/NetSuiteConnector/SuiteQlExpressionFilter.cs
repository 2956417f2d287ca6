/*
 * Decides which parts of a parsed query may be sent as SuiteQL. It rejects subqueries and derived
 * tables as sources, cross joins, subquery conditions and CASE projections. Functions are checked
 * against a FunctionRegistry, recursing through their arguments, and row limits pass a page-size
 * divisor rule. CreateRootValidator must run first, because it creates the registry that every
 * function check uses.
 */
using System;
namespace NetSuiteConnector {
	internal class SuiteQlExpressionFilter : QueryValidatorBase {
		private FunctionRegistry functionRegistry = null;
		public override ValidationResult CreateRootValidator(ValidationContext context) {
			this.functionRegistry = new FunctionRegistry((DataConnection)(object)this.Source);
			this.Mode = QueryValidatorBase.FullMode;
			ValidationResult result = base.CreateRootValidator(context);
			return result;
		}
		protected internal override bool AllowExpression(SearchFilter expression) {
			bool result = true;
			return result;
		}
		protected internal override bool AllowRowLimit(SearchFilter limit) {
			int num = -1;
			try {
				// The page size comes from the connection setting. A missing, invalid or
				// out-of-range value falls back to 1000.
				num = StringUtil.ParseInt(this.Source.GetStringProperty(ProviderConstants2.PageSizeSetting), -1);
			} catch (SuiteQlException) {
			}
			if (num <= 0 || num > 1000) {
				num = 1000;
			}
			int num2;
			try {
				num2 = limit.GetLiteral().ToInt32(-1);
			} catch (Exception) {
				bool result = false;
				return result;
			}
			bool result2 = this.HasPageDivisor(num2, num);
			return result2;
		}
		protected internal override bool AllowSubquery(JoinClause join) {
			bool result;
			if (join.GetSource().IsSubquery() || join.GetSource().IsDerived()) {
				result = false;
			} else {
				if (join.GetKind() == JoinKind.Cross) {
					result = false;
				} else {
					result = true;
				}
			}
			return result;
		}
		protected internal override bool AllowCondition(Expression condition) {
			bool result;
			if (condition is SubqueryExpression) {
				result = false;
			} else {
				if (condition is FunctionCall) {
					result = this.AllowFunction((FunctionCall)condition);
				} else {
					result = true;
				}
			}
			return result;
		}
		protected internal override bool AllowSource(TableSource source) {
			bool result;
			if (source.IsSubquery() || source.IsDerived()) {
				result = false;
			} else {
				result = base.AllowSource(source);
			}
			return result;
		}
		protected internal override bool AllowSelectItem(SearchFilter item) {
			bool result;
			// Subquery items and computed items are accepted outright, before the base class
			// rules.
			if (item is SubqueryItem || item is ComputedItem) {
				result = true;
			} else {
				result = base.AllowSelectItem(item);
			}
			return result;
		}
		protected internal override bool AllowOrderBy(OrderByItem item) {
			bool result = true;
			return result;
		}
		protected internal override bool AllowGroupBy(GroupByClause groupBy) {
			bool result = this.AllowGroupExpression(groupBy.GetExpression());
			return result;
		}
		protected internal override bool AllowPredicate(SearchFilter predicate) {
			bool result;
			if (predicate is FunctionCall) {
				result = this.AllowFunction((FunctionCall)predicate);
			} else {
				result = true;
			}
			return result;
		}
		protected internal override bool AllowProjection(SearchFilter item) {
			bool result = true;
			if (item is ColumnReference) {
				ColumnReference column = (ColumnReference)item;
				TableSource table = column.GetSource();
				// A column is rejected when its table is a subquery or derived source.
				if (table != null && !this.AllowSource(column.GetSource())) {
					bool result2 = false;
					return result2;
				}
			}
			if (item is FunctionCall) {
				FunctionCall call = (FunctionCall)item;
				// CASE is always reported as unsupported and rejected.
				if (StringUtil.EqualsIgnoreCase(call.GetName(), "CASE")) {
					this.ReportUnsupported(item);
					bool result2 = false;
					return result2;
				}
				result = this.AllowFunction(call);
			}
			if (result) {
				bool result2 = base.AllowProjection(item);
				return result2;
			}
			bool result3 = false;
			return result3;
		}
		private bool AllowGroupExpression(SearchFilter expression) {
			bool result = true;
			if (expression is FunctionCall) {
				FunctionCall call = (FunctionCall)expression;
				result = this.AllowGroupFunction((FunctionCall)expression);
				using (ExpressionEnumerator<SearchFilter> arguments = call.GetArguments().Enumerate()) {
					while (arguments.MoveNext()) {
						SearchFilter argument = arguments.Current;
						if (!result) {
							break;
						}
						result = this.AllowGroupExpression(argument);
					}
				}
			} else if (expression is ConditionalPair) {
				result = this.AllowGroupExpression(((ConditionalPair)expression).GetCondition());
				if (result) {
					this.AllowGroupExpression(((ConditionalPair)expression).GetResult());
				}
			}
			bool result2 = result;
			return result2;
		}
		/// <summary>
		/// First asks the registry whether this function is supported. Then each argument is
		/// checked until the first failure: nested calls recurse here, while logical, join,
		/// computed and binary arguments go through AllowSelectItem. Any failure is reported on the
		/// whole call.
		/// </summary>
		private bool AllowFunction(FunctionCall call) {
			bool result = this.functionRegistry.IsSupported(call.GetSource(), call);
			using (ExpressionEnumerator<SearchFilter> arguments = call.GetArguments().Enumerate()) {
				while (arguments.MoveNext()) {
					SearchFilter argument = arguments.Current;
					if (!result) {
						break;
					}
					if (argument is LogicalCondition || argument is JoinItem || argument is ComputedItem) {
						result = this.AllowSelectItem(argument);
					}
					if (argument is FunctionCall) {
						result = this.AllowFunction((FunctionCall)argument);
					} else {
						if (argument is BinaryOperation) {
							result = this.AllowSelectItem(argument);
						}
					}
				}
			}
			if (!result) {
				this.ReportUnsupported(call);
			}
			return result;
		}
		private bool AllowGroupFunction(FunctionCall call) {
			bool result = this.AllowFunction(call);
			return result;
		}
		/// <summary>
		/// A limit below the page size is accepted. Otherwise it needs a divisor between 2 and the
		/// page size. Example, page size 1000: 1500 passes with 750, while 1009 has no divisor down
		/// to 2, leaving num at 1, so it is rejected.
		/// </summary>
		private bool HasPageDivisor(int limit, int pageSize) {
			int num = pageSize;
			bool result;
			if (limit < pageSize) {
				result = true;
			} else {
				while (num >= 2) {
					if (limit % num == 0) {
						break;
					}
					num--;
				}
				result = (limit % num == 0 && num > 1);
			}
			return result;
		}
	}
}

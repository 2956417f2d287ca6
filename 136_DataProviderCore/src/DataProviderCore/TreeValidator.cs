/*
 * Checks once, in the constructor, whether a parsed statement's query fits a narrow supported
 * form, and records each reason it does not. GetState and GetErrors expose the outcome; GetSource,
 * GetItems and GetLookup return null. The query is Unsupported if it has a subquery or function
 * source, any join, GROUP BY item, ORDER BY item, LIMIT or OFFSET, or a HAVING on a compound
 * query. A WHERE clause also fails when it holds anything beyond equality, IS NULL, the "PREDICT
 * TRUE" text, or LIKE against an identifier or literal. Errors are grouped by kind.
 */
using System;
using System.Data;

namespace DataProviderCore {
	internal sealed class TreeValidator:ValidatorBase {
		/// <summary>
		/// Validate only ever passes Unsupported, so the state is either the initial Supported or
		/// Unsupported.
		/// </summary>
		private ValidationState state = ValidationState.Supported;
		internal KeyedValueMap<ValidationErrorKind, ItemList<object>> errors = new KeyedValueMap<ValidationErrorKind, ItemList<object>>();
		public TreeValidator(ParsedStatement statement) {
			this.Validate(statement);
		}

		public ValidationState GetState() {
			ValidationState result = this.state;
			return result;
		}

		public ParsedStatement GetSource() {
			ParsedStatement source = null;
			return source;
		}

		public ItemList<object> GetItems() {
			ItemList<object> items = null;
			return items;
		}

		public KeyedValueMap<object, object> GetLookup() {
			KeyedValueMap<object, object> result = null;
			return result;
		}

		public KeyedValueMap<ValidationErrorKind, ItemList<object>> GetErrors() {
			KeyedValueMap<ValidationErrorKind, ItemList<object>> result = this.errors;
			return result;
		}

		private void Validate(ParsedStatement statement) {
			// A null statement leaves the state Supported and the error map empty.
			SqlParser parser = statement == null ? null : statement.GetParser();
			if (statement != null && parser.GetQuery() != null) {
				QueryDescriptor query = parser.GetQuery();
				// For a compound query every template is checked and each bad one is recorded;
				// otherwise only the single template is checked.
				if (query is CompoundQuery) {
					CompoundQuery compound = (CompoundQuery)query;
					FilterEnumerator<QueryTemplate> templates = compound.GetTemplateList().Enumerate();
					try {
						QueryTemplate current;
						while (templates.MoveNext()) {
							current = templates.Current;
							if (!this.IsSupported(current)) {
								this.SetState(ValidationState.Unsupported);
								this.AddError(current, ValidationErrorKind.From);
							}
						}
					}
					finally {
						if (templates != null) {
							((System.IDisposable)templates).Dispose();
						}
					}
				} else if (!this.IsSupported(query.GetTemplate())) {
					this.SetState(ValidationState.Unsupported);
					this.AddError(query.GetTemplate(), ValidationErrorKind.From);
				}
				// Any join makes the query unsupported, and each join is recorded on its own.
				FilterTree<JoinClause> joins = query.GetJoins();
				FilterEnumerator<JoinClause> joinEnumerator = joins.Enumerate();
				try {
					JoinClause current2;
					while (joinEnumerator.MoveNext()) {
						current2 = joinEnumerator.Current;
						this.SetState(ValidationState.Unsupported);
						this.AddError(current2, ValidationErrorKind.Join);
					}
				}
				finally {
					if (joinEnumerator != null) {
						((System.IDisposable)joinEnumerator).Dispose();
					}
				}
				// The condition check may already have recorded a LIKE node under Where; the null
				// passed here only makes sure the Where key exists.
				if (query.GetWhere() != null && !this.IsSupportedCondition(query.GetWhere())) {
					this.SetState(ValidationState.Unsupported);
					this.AddError(null, ValidationErrorKind.Where);
				}
				if (query.GetGroupBy() != null) {
					FilterEnumerator<ExpressionNode> groupEnumerator = query.GetGroupBy().Enumerate();
					try {
						ExpressionNode current3;
						while (groupEnumerator.MoveNext()) {
							current3 = groupEnumerator.Current;
							this.SetState(ValidationState.Unsupported);
							this.AddError(current3, ValidationErrorKind.GroupBy);
						}
					}
					finally {
						if (groupEnumerator != null) {
							((System.IDisposable)groupEnumerator).Dispose();
						}
					}
				}
				// HAVING is read only from a compound query.
				if (query is CompoundQuery && ((CompoundQuery)query).GetHaving() != null) {
					this.SetState(ValidationState.Unsupported);
					this.AddError(null, ValidationErrorKind.Having);
				}
				if (query.GetOrderBy() != null) {
					FilterEnumerator<OrderByItem> orderEnumerator = query.GetOrderBy().Enumerate();
					try {
						OrderByItem current4;
						while (orderEnumerator.MoveNext()) {
							current4 = orderEnumerator.Current;
							this.SetState(ValidationState.Unsupported);
							this.AddError(current4, ValidationErrorKind.OrderBy);
						}
					}
					finally {
						if (orderEnumerator != null) {
							((System.IDisposable)orderEnumerator).Dispose();
						}
					}
				}
				if (query.GetLimit() != null) {
					this.SetState(ValidationState.Unsupported);
					this.AddError(query.GetLimit(), ValidationErrorKind.Limit);
				}
				if (query.GetOffset() != null) {
					this.SetState(ValidationState.Unsupported);
					this.AddError(query.GetOffset(), ValidationErrorKind.Offset);
				}
			}
		}

		/// <summary>
		/// Subquery and function sources are rejected; any other template, such as a plain table,
		/// passes.
		/// </summary>
		private bool IsSupported(QueryTemplate template) {
			bool result;
			if (template.IsSubquery()) {
				result = false;
			} else if (template.IsFunction()) {
				result = false;
			} else {
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Walks logical trees recursively and stops at the first branch that fails. Operands that
		/// are not conditions pass, and so do condition types other than logical and comparison
		/// ones.
		/// </summary>
		private bool IsSupportedCondition(ConditionNode condition) {
			if (condition is LogicalCondition) {
				LogicalCondition logical = (LogicalCondition)condition;
				ExpressionNode left = logical.GetLeft();
				if (left is ConditionNode && !this.IsSupportedCondition((ConditionNode)left)) {
					return false;
				}
				ExpressionNode right = logical.GetRight();
				if (right is ConditionNode && !this.IsSupportedCondition((ConditionNode)right)) {
					return false;
				}
			} else if (condition is ComparisonCondition) {
				ComparisonCondition comparison = (ComparisonCondition)condition;
				// x LIKE 'a%' passes; LIKE against any other expression is recorded under Where
				// and fails.
				if (ComparisonOperator.Like == comparison.GetOperator()) {
					ExpressionNode operand = comparison.GetRightOperand();
					if (operand is IdentifierQuoter || operand is LiteralNode) {
						return true;
					}
					this.AddError(comparison, ValidationErrorKind.Where);
					return false;
				}
				// Other comparisons pass only as Equal, IsNull or the exact text "PREDICT TRUE". A
				// '>' comparison fails here without being recorded itself.
				if (!(ComparisonOperator.Equal == comparison.GetOperator()) && !(ComparisonOperator.IsNull == comparison.GetOperator()) && !"PREDICT TRUE".Equals(comparison.GetText())) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Supported never overwrites Unsupported, and Unresolved overwrites neither Supported nor
		/// Unsupported.
		/// </summary>
		private void SetState(ValidationState newState) {
			if (newState == ValidationState.Supported) {
				if (this.state == ValidationState.Unsupported) {
					return;
				}
			}
			else if (newState == ValidationState.Unresolved && (this.state == ValidationState.Unsupported || this.state == ValidationState.Supported)) {
				return;
			}
			this.state = newState;
		}

		private void AddError(object item, ValidationErrorKind kind) {
			ItemList<object> items;
			if (!this.errors.ContainsKey(kind)) {
				items = new ItemList<object>();
				this.errors.Put(kind, items);
			}
			else {
				items = this.errors.Get(kind);
			}
			// A null item still creates the entry for its kind but adds nothing to the list.
			if (item != null) {
				items.Add(item);
			}
		}
	}
}

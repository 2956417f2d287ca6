/*
 * Walks a parsed SQL statement and lets subclasses replace its parts, detecting change by
 * reference identity. VisitNode saves parentNode and clauseKind, dispatches to VisitColumnSet,
 * VisitDeclaration or VisitSourceNode, then restores both fields; the visitors set clauseKind
 * before handing each clause to the Rewrite methods. A Rewrite method returns the same instance
 * when nothing below changed and a new node otherwise. Lists go through RewriteList and
 * RewriteItem, and a changed clause is written back into its QueryNode, whose visit then reports
 * true.
 */
using System;

namespace QueryRewriting {
	// Destructive convertor class.
	// The class converts expression to generate a new expression.
	// The class may reuse the original object instance, so please don't
	// use the original object after you called VisitNode method.
	internal abstract class SqlTreeRewriter {
		/// <summary>
		/// The statement node being visited; VisitNode replaces it on entry and restores the
		/// enclosing one on exit.
		/// </summary>
		protected QueryNode parentNode;
		/// <summary>
		/// Tells overrides which clause the current Rewrite call belongs to. The visit helpers set
		/// it just before each clause they rewrite, and it is NOT_TREATED before any visit.
		/// </summary>
		protected ResolveMode clauseKind = ResolveMode.NOT_TREATED;
		/// <summary>
		/// VisitNode hands it a SavedContext of parentNode and clauseKind through R and gets it
		/// back through D, so a nested visit's clause does not leak into its caller.
		/// </summary>
		protected ItemStack<SavedContext> contextStack = new ItemStack<SavedContext>();
		/// <summary>
		/// Each rewrite passes its node to nodeStack.R before descending and calls nodeStack.D in a
		/// finally block, so the calls stay paired even when a rewrite throws.
		/// </summary>
		protected ItemStack<IResultHolder> nodeStack = new ItemStack<IResultHolder>();
		protected SqlTreeRewriter() {}
		/// <summary>
		/// Returns true only when some QueryNode was updated in place; replaced expressions surface
		/// only through such updates.
		/// </summary>
		public virtual bool VisitStatement(ICommandText criteria) {
			bool ret = VisitNode(criteria.c());
			return ret;
		}
		/// <summary>
		/// Identity hook for name definitions; NameMappingRewriter overrides it to translate names.
		/// </summary>
		protected virtual global::ColumnDefinition RewriteTableName(global::ColumnDefinition value) {
			global::ColumnDefinition ret = value;
			return ret;
		}
		/// <summary>
		/// The nested column set is rewritten in place and the same item always comes back, so any
		/// change inside it shows only through that in-place update.
		/// </summary>
		protected virtual NamedSource RewriteSelectItem(NamedSource item) {
			ColumnSetNode columnPickerCriteria = item.GetSource();
			nodeStack.R(item);
			try {
				VisitNode(columnPickerCriteria);
			} finally {
				nodeStack.D();
			}
			NamedSource ret = item;
			return ret;
		}
		/// <summary>
		/// Four shapes are handled in this order: AliasedColumn lists, ColumnDefinition pairs, any
		/// other expression with a non-null TM() operand, and ColumnAliasNode. Each returns act
		/// itself unless a rewritten operand is a different object.
		/// </summary>
		protected virtual Expression2 RewriteExpression(Expression2 act) {
			nodeStack.R(act);
			try {
				if (act is AliasedColumn) {
					AliasedColumn aggAct = (AliasedColumn)act;
					ExpressionList<Expression> aggExprs = aggAct.U();
					ExpressionList<Expression> newExprs = new ExpressionList<Expression>();
					bool changed = false;
					ListEnumerator<Expression> enumerator = aggExprs.c();
					try {
						while (enumerator.MoveNext()) {
							Expression expr = enumerator.Current;
							Expression newExpr = RewriteOperand(expr);
							// Change is judged by reference, not equality. One replaced element
							// rebuilds the whole node, and the new list is discarded when nothing
							// changed.
							if ((object)newExpr != (object)expr) {
								changed = true;
							}
							newExprs.Add(newExpr);
						}
					} finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
					if (changed) {
						// AggregateWithContext is rebuilt as its own type so its extra fields
						// carry over; other aggregates become a plain AliasedColumn.
						if (act is AggregateWithContext) {
							AggregateWithContext aggTypedAct = (AggregateWithContext)act;
							return new AggregateWithContext(act.F(), aggTypedAct.t(), newExprs, act.A(), aggTypedAct.F(), aggTypedAct.A());
						}
						return new AliasedColumn(act.F(), aggAct.t(), newExprs, aggAct.A(), aggAct.F());
					}
				} else if (act is ColumnDefinition) {
					ColumnDefinition typedAct = (ColumnDefinition)act;
					Expression e1 = RewriteOperand(typedAct.W());
					Expression e2 = RewriteOperand(typedAct.R());
					if ((object)e1 != (object)typedAct.W() || (object)e2 != (object)typedAct.R()) {
						return new ColumnDefinition(typedAct.F(), e1, e2, typedAct.t());
					} else {
						return typedAct;
					}
				} else if (act.TM() != null) {
					Expression valueAct = act.TM();
					Expression newValueAct = RewriteOperand(valueAct);
					if ((object)valueAct != (object)newValueAct) {
						return new ColumnReference(act.F(), newValueAct);
					}
				} else if (act is ColumnAliasNode) {
					ColumnAliasNode aliasAct = (ColumnAliasNode)act;
					Expression valueAct = aliasAct.Ld();
					Expression newValueAct = RewriteOperand(valueAct);
					if ((object)valueAct != (object)newValueAct) {
						if (aliasAct.A()) {
							// The rewritten value is cast to BinaryOperator. An override of
							// RewriteOperand must therefore return that type for this operand, or
							// the cast throws InvalidCastException.
							return new ColumnAliasNode(aliasAct.t(), (BinaryOperator)newValueAct);
						} else {
							return new ColumnAliasNode((BinaryOperator)newValueAct);
						}
					}
				}
				return act;
			} finally {
				nodeStack.D();
			}
		}
		/// <summary>
		/// Primary and secondary columns share one changed flag. A change in either rebuilds the
		/// TableSource2 with both new lists, keeping its table name and alias.
		/// </summary>
		protected virtual TableSource2 RewriteSelectCore(TableSource2 newValue) {
			ExpressionList<Expression> parameters = newValue.GetPrimaryColumns();
			ExpressionList<Expression> newParams = new ExpressionList<Expression>();
			bool changed = false;
			nodeStack.R(newValue);
			try {
				ListEnumerator<Expression> enumerator = parameters.c();
				try {
					while (enumerator.MoveNext()) {
						Expression para = enumerator.Current;
						Expression newPara = RewriteOperand(para);
						if ((object)newPara != (object)para) {
							changed = true;
						}
						newParams.Add(newPara);
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				ExpressionList<Expression> orderByParameters = newValue.GetSecondaryColumns();
				// Stays null when the source has no secondary columns, so a rebuilt node carries
				// null for them too.
				ExpressionList<Expression> newOrderByParams = null;
				if ((object)orderByParameters != (object)null) {
					newOrderByParams = new ExpressionList<Expression>();
					enumerator = orderByParameters.c();
					try {
						while (enumerator.MoveNext()) {
							Expression para = enumerator.Current;
							Expression newPara = RewriteOperand(para);
							if ((object)newPara != (object)para) {
								changed = true;
							}
							newOrderByParams.Add(newPara);
						}
					} finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				if (changed) {
					return new TableSource2(newValue.GetTableName(), newValue.GetAlias(), newParams, newOrderByParams);
				}
			} finally {
				nodeStack.D();
			}
			return newValue;
		}
		/// <summary>
		/// Null in gives null out. The nested source is visited in place; then the parent query,
		/// the where TableSource and the TableSource2 source are rewritten. Only those three can
		/// trigger a rebuild, which copies every other part unchanged.
		/// </summary>
		protected virtual SelectQuery RewriteTableSource(SelectQuery item) {
			if (item == null) {
				return null;
			}
			nodeStack.R(item);
			try {
				bool changed = false;
				if (item.HasNestedSource()) {
					// The visit's result is discarded: the nested source changes in place and is
					// passed on as the same object.
					VisitNode((QueryNode)item.GetNestedSource());
				}
				SelectQuery alias = item.GetParent();
				if (item.HasParent()) {
					alias = RewriteTableSource(alias);
					if ((object)alias != (object)item.GetParent()) {
						changed = true;
					}
				}
				TableSource aliasTable = item.GetWhere();
				if (item.HasWhere()) {
					aliasTable = RewriteJoin(aliasTable);
					if ((object)aliasTable != (object)item.GetWhere()) {
						changed = true;
					}
				}
				TableSource2 where = item.GetSource();
				if (item.GetSource() != null) {
					where = RewriteSelectCore(where);
					if ((object)where != (object)item.GetSource()) {
						changed = true;
					}
				}
				if (changed) {
					return SelectQuery.StartQualified(item.GetCatalog(), item.GetSchema(), item.GetName()).N(item.GetAlias()).E(aliasTable).G(alias).H(item.GetNestedSource()).m(where).W(item.GetModifiers()).t(item.GetOrdering()).S();
				}
			} finally {
				nodeStack.D();
			}
			return item;
		}
		/// <summary>
		/// A null condition or subselect passes through unchanged, because both rewrite methods
		/// return null for null. A condition rewritten to null still rebuilds the join, with no
		/// condition.
		/// </summary>
		protected virtual TableSource RewriteJoin(TableSource valueFunc) {
			PredicateNode value = valueFunc.N();
			SelectQuery subSelect = valueFunc.V();
			nodeStack.R(valueFunc);
			try {
				PredicateNode newValue = RewriteCondition(value);
				SelectQuery newSubSelect = RewriteTableSource(subSelect);
				if ((object)value == (object)newValue && (object)subSelect == (object)newSubSelect) {
					return valueFunc;
				}
				return new TableSource(valueFunc.p(), newSubSelect, newValue, valueFunc.D(), valueFunc.A());
			} finally {
				nodeStack.D();
			}
		}
		/// <summary>
		/// Expression2 and PredicateNode go to their own methods before nodeStack is touched, so
		/// those nodes are recorded once. A null operand matches no case and comes back as null.
		/// </summary>
		protected virtual Expression RewriteOperand(Expression operand) {
			if (operand is Expression2) {
				return RewriteExpression((Expression2)operand);
			}
			if (operand is PredicateNode) {
				return RewriteCondition((PredicateNode)operand);
			}
			nodeStack.R(operand);
			try {
				if (operand is BinaryOperator) {
					BinaryOperator binary = (BinaryOperator)operand;
					Expression left = RewriteOperand(binary.E());
					Expression right = RewriteOperand(binary.Y());
					if ((object)left != (object)binary.E() || (object)right != (object)binary.Y()) {
						return new BinaryOperator(binary.W(), left, right);
					}
				} else if (operand is ArgumentHolder) {
					ArgumentHolder holder = (ArgumentHolder)operand;
					Expression[] newArgs = new Expression[holder.X().Length];
					int index = 0;
					bool changed = false;
					foreach (Expression arg in holder.X()) {
						Expression newArg = RewriteOperand(arg);
						if ((object)newArg != (object)arg) {
							changed = true;
						}
						newArgs[index++] = newArg;
					}
					if (changed) {
						return new ArgumentHolder(newArgs);
					}
				} else if (operand is UnaryOperand) {
					UnaryOperand unary = (UnaryOperand)operand;
					Expression inner = unary.t();
					Expression newInner = RewriteOperand(inner);
					if ((object)inner != (object)newInner) {
						return new UnaryOperand(unary.b(), newInner, unary.A(), unary.X());
					}
				} else if (operand is ProcedureCall) {
					// The procedure's node is visited in place, so the call operand itself is
					// returned unchanged.
					VisitNode((QueryNode)((ProcedureCall)operand).N());
				}
				return operand;
			} finally {
				nodeStack.D();
			}
		}
		/// <summary>
		/// A null item is returned as is. Otherwise only X() is rewritten, and the other three
		/// parts are copied into any rebuilt OrderItem.
		/// </summary>
		protected virtual OrderItem RewriteOrderBy(OrderItem item) {
			if (null == item) {
				return item;
			}
			Expression value = item.X();
			nodeStack.R(item);
			try {
				Expression newValue = RewriteOperand(value);
				if ((object)value != (object)newValue) {
					return new OrderItem(newValue, item.b(), item.p(), item.G());
				}
			} finally {
				nodeStack.D();
			}
			return item;
		}
		/// <summary>
		/// A null result means the condition is removed. Only LogicalCondition and WrapperNode
		/// tolerate a removed operand; AbstractTerm and BinaryExpression throw when a required
		/// operand comes back null.
		/// </summary>
		protected virtual PredicateNode RewriteCondition(PredicateNode item) {
			nodeStack.R(item);
			try {
				if (item is LogicalCondition) {
					LogicalCondition cri = (LogicalCondition)item;
					Expression t1 = RewriteOperand(cri.GetLeft());
					Expression t2 = RewriteOperand(cri.GetRight());
					// When one side is removed, the other side is kept alone if it is a
					// PredicateNode. Example: for x = 1 combined with a NOT_EXISTS
					// BinaryExpression, the right side becomes null, so just the x = 1 predicate
					// returns. A survivor that is not a PredicateNode drops the whole condition.
					if (t1 == null) {
						if (t2 is PredicateNode) {
							PredicateNode ret = (PredicateNode)t2;
							return ret;
						}
						return null;
					}
					if (t2 == null) {
						if (t1 is PredicateNode) {
							PredicateNode ret = (PredicateNode)t1;
							return ret;
						}
						return null;
					}
					if ((object)t1 != (object)cri.GetLeft() || (object)t2 != (object)cri.GetRight()) {
						return new LogicalCondition(t1, cri.GetKind(), t2);
					}
				} else if (item is WrapperNode) {
					WrapperNode x = (WrapperNode)item;
					Expression t = RewriteOperand(x.E());
					if (t == null) {
						return null;
					}
					if ((object)t != (object)x.E()) {
						return new WrapperNode(t);
					}
				} else if (item is AbstractTerm) {
					AbstractTerm x = (AbstractTerm)item;
					Expression t1 = RewriteOperand(x.U());
					if (t1 == null) {
						throw new System.Exception(SqlErrors.H("Deleting the left or right expression of SqlCondition is not supported.", new object[]{}));
					}
					// A() changes in place, so a true result still forces a new AbstractTerm,
					// letting the caller see the change by reference; TerminalCondition below does
					// the same.
					bool ai = VisitNode((QueryNode)x.A());
					if (ai || (object)t1 != (object)x.U()) {
						return new AbstractTerm(t1, x.A(), x.p(), x.G());
					}
				} else if (item is TerminalCondition) {
					TerminalCondition nc = (TerminalCondition)item;
					bool objChange = VisitNode((QueryNode)nc.GetSource());
					if (objChange) {
						return new TerminalCondition(nc.GetSource());
					}
				} else if (item is BinaryExpression) {
					BinaryExpression comp = (BinaryExpression)item;
					// EXISTS conditions return untouched without rewriting their operands, and
					// NOT_EXISTS conditions are always removed.
					if (comp.G() == ConditionOperator.EXISTS) {
						return item;
					}
					if (comp.G() == ConditionOperator.NOT_EXISTS) {
						return null;
					}
					Expression t = RewriteOperand(comp.U());
					// With no N() operand, only U() is rewritten and checked. In the other branch
					// W() may come back null without an exception, since only U() and N() are
					// checked.
					if (comp.N() == null) {
						if (t == null) {
							throw new System.Exception(SqlErrors.H("Deleting the left or right expression of SqlCondition is not supported.", new object[]{}));
						}
						if ((object)t != (object)comp.U()) {
							return new BinaryExpression(t, comp.G(), comp.H(), (Expression)null, comp.W());
						}
					} else {
						Expression rightExpr = RewriteOperand(comp.N());
						Expression leftExpr = RewriteOperand(comp.W());
						if (t == null || rightExpr == null) {
							throw new System.Exception(SqlErrors.H("Deleting the left or right expression of SqlCondition is not supported.", new object[]{}));
						}
						if ((object)t != (object)comp.U() || (object)rightExpr != (object)comp.N() || (object)leftExpr != (object)comp.W()) {
							return new BinaryExpression(t, comp.G(), comp.H(), rightExpr, leftExpr);
						}
					}
				}
				return item;
			} finally {
				nodeStack.D();
			}
		}
		/// <summary>
		/// Elements rewritten to null are dropped, and the original list is returned when no
		/// element changed reference. Example: [a, b, c] with b rewritten to null gives a new list
		/// [a, c]. A null element counts as unchanged but is never copied, so it survives only when
		/// the original list comes back.
		/// </summary>
		protected virtual ExpressionList<T> RewriteList<T>(ExpressionList<T> items) where T : class {
			ExpressionList<T> ret = new ExpressionList<T>();
			bool changed = false;
			ListEnumerator<T> enumerator = items.c();
			try {
				while (enumerator.MoveNext()) {
					T item = enumerator.Current;
					T newItem = RewriteItem<T>(item);
					if ((object)newItem != (object)item) {
						changed = true;
					}
					if ((object)newItem != (object)null) {
						ret.Add(newItem);
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return changed ? ret : items;
		}
		/// <summary>
		/// A SelectNode has its assignments, sources, condition, Ls() list and N() condition
		/// rewritten, in that order. A JoinNode has its two child column sets visited. Every column
		/// set then has its named sources, Lg() items, V() expression and U() expression rewritten,
		/// each passed back to the node only when its reference changed.
		/// </summary>
		private bool VisitColumnSet(ColumnSetNode node) {
			bool update = false;
			nodeStack.R(node);
			try {
				if (node is SelectNode) {
					SelectNode aggNode = (SelectNode)node;
					if (RewriteJoinCriteria(node)) {
						update = true;
					}
					if (VisitSourceList(node)) {
						update = true;
					}
					if (RewriteHaving(node)) {
						update = true;
					}
					clauseKind = ResolveMode.AGG_DEFINITION;
					ExpressionList<Expression> newValues = RewriteList<Expression>(aggNode.Ls());
					if ((object)newValues != (object)aggNode.Ls()) {
						aggNode.S(newValues, aggNode.LK());
						update = true;
					}
					clauseKind = ResolveMode.AGG_WHERE;
					PredicateNode newWhere = RewriteCondition(aggNode.N());
					if ((object)newWhere != (object)aggNode.N()) {
						aggNode.c(newWhere);
						update = true;
					}
				} else if (node is JoinNode) {
					JoinNode columnPickerNode = (JoinNode)node;
					ColumnSetNode whereCriteria = columnPickerNode.t();
					ColumnSetNode havingCriteria = columnPickerNode.E();
					// Both children are visited before the results are combined, so neither visit
					// is skipped.
					bool ff = VisitNode(whereCriteria);
					bool fh = VisitNode(havingCriteria);
					update = (ff || fh);
				}
				// The cast to QueryNode selects the V() that returns a NamedSource list; node.V()
				// below, on ColumnSetNode, returns a single Expression.
				if (((QueryNode)node).V() != null) {
					clauseKind = ResolveMode.COLUMN_PICKER_ORDER_BY;
					ExpressionList<NamedSource> newOrderBy = RewriteList<NamedSource>(((QueryNode)node).V());
					if ((object)newOrderBy != (object)((QueryNode)node).V()) {
						node.X(newOrderBy);
						update = true;
					}
				}
				clauseKind = ResolveMode.COLUMN_PICKER_CRITERIA;
				ExpressionList<OrderItem> newlColumnPickers = RewriteList<OrderItem>(node.Lg());
				if ((object)newlColumnPickers != (object)node.Lg()) {
					node.vo(newlColumnPickers);
					update = true;
				}
				if (node.V() != null) {
					clauseKind = ResolveMode.SELECT_WHERE;
					Expression newWhere = RewriteOperand(node.V());
					if ((object)newWhere != (object)node.V()) {
						node.A(newWhere);
						update = true;
					}
				}
				if (node.U() != null) {
					clauseKind = ResolveMode.GROUP_BY;
					Expression newGroupBy = RewriteOperand(node.U());
					if ((object)newGroupBy != (object)node.U()) {
						node.I(newGroupBy);
						update = true;
					}
				}
			} finally {
				nodeStack.D();
			}
			return update;
		}
		/// <summary>
		/// Rewrites, in order, the assignment list, an UpdateQuery's value rows, the source list,
		/// the condition and any nested select. Reports whether any of them was written back.
		/// </summary>
		protected virtual bool VisitSourceNode(QueryNode node) {
			bool update = false;
			nodeStack.R(node);
			try {
				if (RewriteJoinCriteria(node)) {
					update = true;
				}
				if (node is UpdateQuery) {
					ExpressionList<Expression2> tables = node.GetAssignments();
					// Value rows are rewritten whether or not the node has assignments.
					if (RewriteValueRows((UpdateQuery)node)) {
						update = true;
					}
				}
				if (VisitSourceList(node)) {
					update = true;
				}
				if (RewriteHaving(node)) {
					update = true;
				}
				if (VisitSubSelect(node)) {
					update = true;
				}
			} finally {
				nodeStack.D();
			}
			return update;
		}
		/// <summary>
		/// Both handled declaration kinds rewrite their source list first, which leaves clauseKind
		/// at SELECT for the column definitions that follow.
		/// </summary>
		protected virtual bool VisitDeclaration(QueryNode node) {
			bool update = false;
			nodeStack.R(node);
			try {
				if (node is AliasDeclaration) {
					if (VisitSourceList(node)) {
						update = true;
					}
					AliasDeclaration sub = (AliasDeclaration)node;
					ExpressionList<global::ColumnDefinition> values = sub.Y();
					ExpressionList<global::ColumnDefinition> newValues = RewriteList<global::ColumnDefinition>(values);
					if ((object)newValues != (object)values) {
						sub.A(newValues);
						update = true;
					}
				} else if (node is FieldDeclaration) {
					if (VisitSourceList(node)) {
						update = true;
					}
					FieldDeclaration top = (FieldDeclaration)node;
					DeclarationTarget value = top.N();
					// A SubqueryDeclaration target has its select rewritten and handed back
					// through c(). Any other target has its column definition list rewritten.
					if (value is SubqueryDeclaration) {
						SubqueryDeclaration function = (SubqueryDeclaration)value;
						SelectQuery subSelect = function.Y();
						SelectQuery newSubSelect = RewriteTableSource(subSelect);
						if ((object)newSubSelect != (object)subSelect) {
							function.c(newSubSelect);
							update = true;
						}
					} else {
						ExpressionList<global::ColumnDefinition> values = value.t();
						ExpressionList<global::ColumnDefinition> newValues = RewriteList<global::ColumnDefinition>(values);
						if ((object)newValues != (object)values) {
							value.l(newValues);
							update = true;
						}
					}
				}
			} finally {
				nodeStack.D();
			}
			return update;
		}
		/// <summary>
		/// Stores the assignment list back only when RewriteList returned a new list.
		/// </summary>
		private bool RewriteJoinCriteria(QueryNode node) {
			bool update = false;
			clauseKind = ResolveMode.TABLE_JOIN_CRITERIA;
			ExpressionList<Expression2> joins = node.GetAssignments();
			ExpressionList<Expression2> newJoins = RewriteList<Expression2>(joins);
			if ((object)newJoins != (object)joins) {
				node.SetAssignments(newJoins);
				update = true;
			}
			return update;
		}
		/// <summary>
		/// Each row of b() is rewritten element by element in place. When a changed element was a
		/// VariableExpression found in D(), that entry is replaced if the new element is still a
		/// VariableExpression, and removed otherwise. Example: in row [v1, 5], v1 rewritten to a
		/// non-variable e leaves D() without v1 and the row as [e, 5].
		/// </summary>
		private bool RewriteValueRows(UpdateQuery node) {
			bool update = false;
			clauseKind = ResolveMode.SCHEMA_PIECE_CRITERIA;
			ExpressionList<VariableExpression> tableValues = node.D();
			ExpressionList<Expression[]> functionValues = node.b();
			if (functionValues != null) {
				for (int i = 0; i < functionValues.l(); i++) {
					Expression[] functionRow = functionValues.t(i);
					for (int j = 0; j < functionRow.Length; j++) {
						Expression functionPiece = functionRow[j];
						Expression newFunctionPiece = RewriteOperand(functionPiece);
						if ((object)newFunctionPiece != (object)functionPiece) {
							update = true;
							if (tableValues != null && functionPiece is VariableExpression) {
								int tableValueIndex = tableValues.IndexOf((VariableExpression)functionPiece);
								if (tableValueIndex > -1) {
									if (newFunctionPiece is VariableExpression) {
										tableValues.c(tableValueIndex, (VariableExpression)newFunctionPiece);
									} else {
										tableValues.RemoveAt(tableValueIndex);
									}
								}
							}
							functionRow[j] = newFunctionPiece;
						}
					}
				}
				// The row list is handed back to the node only when at least one element changed.
				if (update) {
					node.R(functionValues);
				}
			}
			return update;
		}
		private bool RewriteHaving(QueryNode node) {
			bool update = false;
			clauseKind = ResolveMode.HAVING;
			// The condition may come back null, and that null is passed to SetCondition.
			PredicateNode newHaving = RewriteCondition(node.GetCondition());
			if ((object)newHaving != (object)node.GetCondition()) {
				node.SetCondition(newHaving);
				update = true;
			}
			return update;
		}
		/// <summary>
		/// A SelectNode rewrites its whole SelectQuery list from k(). Any other node rewrites its
		/// single Tv() source, which is skipped when null.
		/// </summary>
		protected bool VisitSourceList(QueryNode node) {
			bool update = false;
			clauseKind = ResolveMode.SELECT;
			if (node is SelectNode) {
				SelectNode dmlSelect = (SelectNode)node;
				ExpressionList<SelectQuery> newValues = RewriteList<SelectQuery>(dmlSelect.k());
				if ((object)newValues != (object)dmlSelect.k()) {
					dmlSelect.k(newValues);
					update = true;
				}
			} else {
				if (node.Tv() != null) {
					SelectQuery newSource = RewriteTableSource(node.Tv());
					if ((object)newSource != (object)node.Tv()) {
						node.iM(newSource);
						update = true;
					}
				}
			}
			return update;
		}
		/// <summary>
		/// Takes the nested column set from the first matching kind among QualifiedTarget,
		/// UpdateStatement and SimpleSelect; returns false when none matches.
		/// </summary>
		private bool VisitSubSelect(QueryNode node) {
			clauseKind = ResolveMode.SELECT_STATEMENT;
			ColumnSetNode selCri = null;
			if (node is QualifiedTarget) {
				selCri = ((QualifiedTarget)node).t();
			} else if (node is UpdateStatement) {
				selCri = ((UpdateStatement)node).GetSourceSelect();
			} else if (node is SimpleSelect) {
				selCri = ((SimpleSelect)node).c();
			}
			if (selCri != null) {
				return VisitNode(selCri);
			}
			return false;
		}
		/// <summary>
		/// ColumnSetNode is tested first, the four declaration kinds go to VisitDeclaration, and
		/// every other node goes to VisitSourceNode. The caller's parentNode and clauseKind are
		/// restored before returning.
		/// </summary>
		protected virtual bool VisitNode(QueryNode item) {
			bool update = false;
			contextStack.R(new SavedContext(parentNode, clauseKind));
			parentNode = item;
			if (item is ColumnSetNode) {
				update = VisitColumnSet((ColumnSetNode)item);
			} else if (item is AliasDeclaration || item is FieldDeclaration || item is ConstantDeclaration || item is FunctionDeclaration) {
				update = VisitDeclaration(item);
			} else {
				update = VisitSourceNode(item);
			}
			SavedContext cntxt = contextStack.D();
			clauseKind = cntxt.u;
			parentNode = cntxt.W;
			bool ret = update;
			return ret;
		}
		/// <summary>
		/// Expression2 is tested before Expression so those items reach RewriteExpression directly.
		/// Null, or an object of none of these types, comes back unchanged.
		/// </summary>
		protected T RewriteItem<T>(T obj) where T : class {
			if (obj is Expression2) {
				return (T)(object)RewriteExpression((Expression2)(object)obj);
			} else if (obj is SelectQuery) {
				return (T)(object)RewriteTableSource((SelectQuery)(object)obj);
			} else if (obj is Expression) {
				return (T)(object)RewriteOperand((Expression)(object)obj);
			} else if (obj is OrderItem) {
				return (T)(object)RewriteOrderBy((OrderItem)(object)obj);
			} else if (obj is global::ColumnDefinition) {
				return (T)(object)RewriteTableName((global::ColumnDefinition)(object)obj);
			} else if (obj is NamedSource) {
				return (T)(object)RewriteSelectItem((NamedSource)(object)obj);
			}
			return obj;
		}
		/// <summary>
		/// Overrides can call this during a rewrite; it yields null when nodeStack.I() is 0, as
		/// before any visit starts.
		/// </summary>
		protected IResultHolder PeekCurrentNode() {
			IResultHolder ret = (nodeStack.I() == 0) ? null : nodeStack.A();
			return ret;
		}
	}
}

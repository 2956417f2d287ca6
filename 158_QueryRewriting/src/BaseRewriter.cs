/*
 * Walks a parsed statement tree and lets subclasses replace nodes. VisitNode dispatches each
 * statement by type to VisitSourceItem, RewriteSource or RewriteFlags, and these hand each clause
 * to the typed Rewrite overloads. Each overload returns the same instance when nothing changed, or
 * a new node when a child changed. Callers compare references to detect a change, write it back
 * through setters and report it as a bool up the chain. The current node and clause are saved
 * around every VisitNode call, and scopeStack holds the chain of enclosing nodes. SchemaQualifier
 * uses this walk to clear database names and to map column types.
 */
using System;
using System.IO;
using System.Xml.Serialization;
namespace QueryRewriting
{
	/// <summary>
	/// Base visitor that rewrites the nodes of a parsed statement.
	/// </summary>
	internal abstract class BaseRewriter
	{		
		/// <summary>
		/// Statement being visited. VisitNode saves the previous value on stateStack and restores
		/// it on return, so after a nested visit this again names the outer statement.
		/// </summary>
		protected DbObject currentNode;
		/// <summary>
		/// Clause being processed, set by the clause handlers before they call Rewrite, so
		/// overrides can tell a WHERE operand from a select item or an ORDER BY item.
		/// </summary>
		protected BindingContext currentStep = BindingContext.None;
		
		/// <summary>
		/// One entry per active VisitNode call, holding the caller's node and step.
		/// </summary>
		protected NodeStack<RewriteState> stateStack = new NodeStack<RewriteState>();
		/// <summary>
		/// Chain of nodes enclosing the one being rewritten. In this class every push is paired
		/// with a pop in a finally block, so the chain shrinks back even when a rewrite throws.
		/// </summary>
		protected ValueList<ColumnTarget> scopeStack = new ValueList<ColumnTarget>();
		
		protected BaseRewriter()
		{
		}
		
		/// <summary>
		/// Returns whether anything in the tree changed. The root is visited with no current node
		/// and step None, and these become the state restored at the end.
		/// </summary>
		public virtual bool Visit(QueryDefinition si)
		{
			return VisitNode(si.GetRoot());
		}

		#region Processing virtual methods
		#region Processing plain collections
		/// <summary>
		/// The default leaves a column definition as it is. A different returned reference is what
		/// RewriteList counts as a change.
		/// </summary>
		protected virtual ColumnSpec Rewrite(ColumnSpec si)
		{
			#region Process in base
			return si;
			#endregion
		}
		#endregion

		#region Processing DependencyEntry
		/// <summary>
		/// The entry's source statement is visited with the entry as scope. The entry itself is
		/// always returned, so changes made inside the source are applied in place and are not
		/// reported to RewriteList.
		/// </summary>
		protected virtual DependencyEntry Rewrite(DependencyEntry si)
		{
			#region Other actions

			SourceItem curStmt = si.GetSource();
			PushScope(si);

			#endregion

			#region Process children
			try
			{
				VisitNode(curStmt);
			}
			finally
			{
				PopScope();
			}
			#endregion

			#region Result

			DependencyEntry result = si;
			return result;

			#endregion
		}
		#endregion

		#region Processing NamedReference
		/// <summary>
		/// Subtypes are checked in a fixed order: routine calls, binary predicates, any reference
		/// with a referenced node, then wrappers. The first match decides, so an unchanged routine
		/// call is returned as it is even if it also has a referenced node.
		/// </summary>
		protected virtual NamedReference Rewrite(NamedReference si)
		{
			PushScope(si);
			try
			{
				#region Process RoutineReference
				if (si is RoutineReference)
				{
					RoutineReference si2 = (RoutineReference)si;
					ColumnCollection<SchemaNode> oldSearched = si2.GetArguments();
					ColumnCollection<SchemaNode> newSearched = new ColumnCollection<SchemaNode>();
					bool collectionModified = false;

					foreach (SchemaNode item in oldSearched)
					{
						SchemaNode newItem = Rewrite(item);
						if (newItem != item)
						{
							collectionModified = true;
						}
						newSearched.Add(newItem);
					}
					if (collectionModified)
					{
						// The ignorable subtype is checked first so that its ignore option is
						// carried into the rebuilt node.
						if (si is IgnorableRoutineReference)
						{
							IgnorableRoutineReference si2_ = (IgnorableRoutineReference)si;
							return new IgnorableRoutineReference(((NamedReference)si2_).GetName(), si2_.GetAlias(), newSearched, si2_.IsDelimited(), si2_.GetName(), si2_.GetIgnoreOption());
						}

						return new RoutineReference(((NamedReference)si2).GetName(), si2.GetAlias(), newSearched, si2.IsDelimited(), si2.GetName());
					}
				}
				#endregion
				#region Process BinaryPredicate
				else if (si is BinaryPredicate)
				{
					BinaryPredicate si2 = (BinaryPredicate)si;
					SchemaNode newLeft = Rewrite(si2.GetLeft());
					// The alias is itself an expression here and is rewritten together with the
					// left side.
					SchemaNode newAlias = Rewrite(si2.GetAlias());
					if (newLeft != si2.GetLeft() || newAlias != si2.GetAlias())
					{
						return new BinaryPredicate(si2.GetName(), newLeft, newAlias, si2.GetQualifiedName());
					}
					return si2;
				}
				#endregion
				#region Process references to other nodes
				else if (si.GetReferencedNode() != null)
				{
					// A changed referenced expression yields a NamedExpression built from the name
					// and the new expression only; no other property of the original reference is
					// copied.
					SchemaNode oldExpr = si.GetReferencedNode();
					SchemaNode newExpr = Rewrite(oldExpr);
					if (newExpr != oldExpr)
					{
						return new NamedExpression(si.GetName(), newExpr);
					}
				}
				#endregion
				#region Process ExprWrapper
				else if (si is ExprWrapper)
				{
					ExprWrapper si2 = (ExprWrapper)si;
					SchemaNode oldExpr = si2.GetParentNode();
					SchemaNode newExpr = Rewrite(oldExpr);
					if (newExpr != oldExpr)
					{
						// Only a delimited wrapper keeps its alias. The new expression must be a
						// ColumnPair, or the cast throws.
						if (si2.IsDelimited())
						{
							return new ExprWrapper(si2.GetAlias(), (ColumnPair)newExpr);
						}
						else
						{
							return new ExprWrapper((ColumnPair)newExpr);
						}
					}
				}
				#endregion

				#region Result
				return si;
				#endregion
			}
			finally
			{
				PopScope();
			}
		}
		#endregion

		#region Processing ValuesTable
		/// <summary>
		/// Rewrites the plain values and, when present, the grouped values. A change in either list
		/// rebuilds the table with both lists, and a null grouped list stays null.
		/// </summary>
		protected virtual ValuesTable Rewrite(ValuesTable si)
		{
			#region Process items of the collection
			ColumnCollection<SchemaNode> oldExprs = si.GetValues();
			ColumnCollection<SchemaNode> newExprs = new ColumnCollection<SchemaNode>();
			bool collectionModified = false;

			PushScope(si);
			try
			{
				foreach (SchemaNode item in oldExprs)
				{
					SchemaNode newExpr = Rewrite(item);
					if (newExpr != item)
					{
						collectionModified = true;
					}
					newExprs.Add(newExpr);
				}

				ColumnCollection<SchemaNode> newGroupedExprs = null;
				if (si.GetGroupedValues() != null)
				{
					ColumnCollection<SchemaNode> oldGroupedExprs = si.GetGroupedValues();
					newGroupedExprs = new ColumnCollection<SchemaNode>();

					foreach (SchemaNode item in oldGroupedExprs)
					{
						SchemaNode newExpr = Rewrite(item);
						if (newExpr != item)
						{
							collectionModified = true;
						}
						newGroupedExprs.Add(newExpr);
					}
				}
				#endregion

				if (collectionModified)
				{
					return new ValuesTable(si.GetName(), si.GetAlias(), newExprs, newGroupedExprs);
				}
			}
			finally
			{
				PopScope();
			}
			return si;
		}
		#endregion

		#region Processing MappingSpec
		/// <summary>
		/// Null is returned unchanged, which lets the joined-table recursion below end. The
		/// subquery is visited only for in-place changes. The joined table, binding and values
		/// table are rewritten, and any different result rebuilds the spec with every other
		/// property copied from the original.
		/// </summary>
		protected virtual MappingSpec Rewrite(MappingSpec si)
		{
			#region Result null
			if (si == null)
				return null;
			#endregion

			PushScope(si);
			try
			{
				bool collectionModified = false;

				#region Process fields
				if (si.HasSubquery())
				{
					VisitNode(si.GetSubquery());
				}

				MappingSpec se = si.GetJoined();
				if (si.HasJoin())
				{
					se = Rewrite(se);

					if (se != si.GetJoined())
					{
						collectionModified = true;
					}
				}

				Binding sw = si.GetBinding();
				if (si.HasBinding())
				{
					sw = Rewrite(sw);
					if (sw != si.GetBinding())
					{
						collectionModified = true;
					}
				}

				ValuesTable newHaving = si.GetValuesTable();
				if (si.GetValuesTable() != null)
				{
					newHaving = Rewrite(newHaving);

					if (newHaving != si.GetValuesTable())
					{
						collectionModified = true;
					}
				}
				#endregion

				#region Return new item
				if (collectionModified)
				{
					return MappingSpec.Create(si.GetDatabaseName(), si.GetDatabaseAlias(), si.GetObjectName()).WithSchemaName(si.GetSchemaName()).WithBinding(sw).WithJoined(se).WithSubquery(si.GetSubquery()).WithValuesTable(newHaving).WithOptions(si.GetOptions()).WithHints(si.GetHints()).Build();
				}
				#endregion
			}
			finally
			{
				PopScope();
			}

			#region Result
			return si;
			#endregion
		}
		#endregion

		#region Processing Binding
		/// <summary>
		/// Rewrites the join condition and the target table. A change in either gives a new Binding
		/// with the same join type, hint and alias.
		/// </summary>
		protected virtual Binding Rewrite(Binding si)
		{
			TableRef oldExpr = si.GetCondition();
			MappingSpec nt = si.GetTarget();

			PushScope(si);
			try
			{
				TableRef newExpr = Rewrite(oldExpr);
				MappingSpec ng = Rewrite(nt);

				if (oldExpr != newExpr || nt != ng)
				{
					return new Binding(si.GetJoinType(), ng, newExpr, si.GetHint(), si.GetAlias());
				}
			}
			finally
			{
				PopScope();
			}

			#region Result
			return si;
			#endregion
		}
		#endregion

		#region Processing SchemaNode
		/// <summary>
		/// Named references and conditions are forwarded before the scope push, because their own
		/// overloads push the node; pushing here as well would put it on the stack twice.
		/// </summary>
		protected virtual SchemaNode Rewrite(SchemaNode si)
		{
			#region Named references and conditions

			if (si is NamedReference)
				return Rewrite((NamedReference)si);

			if (si is TableRef)
				return Rewrite((TableRef)si);

			#endregion

			PushScope(si);
			try
			{
				if (si is ColumnPair)
				{
					var si2_3 = (ColumnPair)si;

					SchemaNode newArg0 = Rewrite(si2_3.GetFirst());
					SchemaNode newArg1 = Rewrite(si2_3.GetSecond());
					if (newArg0 != si2_3.GetFirst() || newArg1 != si2_3.GetSecond())
					{
						return new ColumnPair(si2_3.GetOperator(), newArg0, newArg1);
					}
				}
				else if (si is ArrayExpression)
				{
					var si2_3 = (ArrayExpression)si;
					// The new array keeps the original length, so an item rewritten to null stays
					// as a null slot instead of being removed.
					var newArgs = new SchemaNode[si2_3.GetItems().Length];
					int iter = 0;

					bool collectionModified = false;
					foreach (var item in si2_3.GetItems())
					{
						SchemaNode newArg = Rewrite(item);
						if (newArg != item)
						{
							collectionModified = true;
						}
						newArgs[iter++] = newArg;
					}
					if (collectionModified)
					{
						return new ArrayExpression(newArgs);
					}
				}
				#region Process WhenClause
				else if (si is WhenClause)
				{
					var si2_3 = (WhenClause)si;
					SchemaNode oldWhen = si2_3.GetCondition();
					SchemaNode newWhen = Rewrite(oldWhen);
					if (newWhen != oldWhen)
					{
						// Only the condition is rewritten; the operand, result and else part are
						// reused as they are.
						return new WhenClause(si2_3.GetOperand(), newWhen, si2_3.GetResult(), si2_3.GetElse());
					}
				}
				#endregion
				#region Process ColumnReference
				else if (si is ColumnReference)
				{
					// The subquery is changed in place, so the column reference itself is always
					// returned unchanged.
					SourceItem whereCond = ((ColumnReference)si).GetSubquery();
					VisitNode(whereCond);
				}
				#endregion
			}
			finally
			{
				PopScope();
			}

			#region Result
			return si;
			#endregion
		}
		#endregion

		#region Processing OrderItem
		/// <summary>
		/// A changed sort expression yields a new item that keeps direction, null ordering and
		/// collation.
		/// </summary>
		protected virtual OrderItem Rewrite(OrderItem si)
		{
			#region Result null

			if (null == si)
				return si;

			#endregion

			#region Process DataItem
			SchemaNode item = si.GetExpression();
			PushScope(si);
			try
			{
				SchemaNode condItem = Rewrite(item);
				if (item != condItem)
				{
					return new OrderItem(condItem, si.IsDescending(), si.GetNullOrder(), si.GetCollation());
				}
			}
			finally
			{
				PopScope();
			}
			#endregion

			#region Result
			return si;
			#endregion
		}
		#endregion

		#region Processing conditions
		/// <summary>
		/// A null result means the condition is deleted. For example, in A AND B, if B becomes null
		/// the result is A alone, provided A is still a condition. If a side is null and the other
		/// is not a condition, or both are null, the whole expression becomes null.
		/// </summary>
		protected virtual TableRef Rewrite(TableRef si)
		{
			PushScope(si);
			try
			{
				#region Processing CombinedLogicalCondition
				if (si is LogicalExpression)
				{
					LogicalExpression siCast = (LogicalExpression)si;
					SchemaNode newLeft = Rewrite(siCast.GetLeft());
					SchemaNode newRight = Rewrite(siCast.GetRight());

					if (newLeft == null)
					{
						if (newRight is TableRef)
						{
							return (TableRef)newRight;
						}
						else
						{
							return (null);
						}
					}
					else if (newRight == null)
					{
						if (newLeft is TableRef)
						{
							return (TableRef)newLeft;
						}
						else
						{
							return (null);
						}
					}

					if (newLeft != siCast.GetLeft() || newRight != siCast.GetRight())
					{
						return new LogicalExpression(newLeft, siCast.GetOperator(), newRight);
					}
				}
				#endregion

				#region Processing NotSqlCondition
				else if (si is NotNode)
				{
					NotNode siCast = (NotNode)si;
					SchemaNode newRight = Rewrite(siCast.GetOperand());

					// NOT of a deleted operand is deleted as well.
					if (newRight == null)
					{
						return (null);
					}

					if (newRight != siCast.GetOperand())
					{
						return new NotNode(newRight);
					}
				}
				#endregion

				#region Processing SqlCondition
				else if (si is JoinSource)
				{
					JoinSource siCast = (JoinSource)si;
					SchemaNode newLeftExpr = Rewrite(siCast.GetLeft());

					// A subquery comparison cannot lose its left operand, so null here is an
					// error, not a deletion.
					if (newLeftExpr == null)
					{
						throw new Exception(ErrorFactory2.Format("Deleting the left or right expression of SqlCondition is not supported."));
					}

					// The subquery is changed in place, so the same object goes into the rebuilt
					// node; the bool only tells whether a new wrapper is needed.
					bool subqueryModified = VisitNode(siCast.GetSubquery());

					if (subqueryModified || newLeftExpr != siCast.GetLeft())
					{
						return new JoinSource(newLeftExpr, siCast.GetSubquery(), siCast.GetOperator(), siCast.GetQuantifier());
					}
				}
				#endregion

				#region Processing ExistsFunction
				else if (si is ColumnOperand)
				{
					ColumnOperand siCast = (ColumnOperand)si;

					#region Select
					bool subqueryModified = VisitNode(siCast.GetSubquery());
					if (subqueryModified)
					{
						return new ColumnOperand(siCast.GetSubquery());
					}
					#endregion
				}
				#endregion

				#region Processing BetweenCondition
				else if (si is ComparisonExpression)
				{
					ComparisonExpression siCast = (ComparisonExpression)si;

					// BETWEEN is kept without visiting its operands. NOT BETWEEN returns null,
					// which an enclosing AND, OR or NOT treats as a deletion.
					if (siCast.GetOperator() == ComparisonOp.BetweenAnd)
					{
						return si;
					}
					else if (siCast.GetOperator() == ComparisonOp.NotBetweenAnd)
					{
						return null;
					}

					SchemaNode newWhat = Rewrite(siCast.GetLeft());

					// Without a start value the end is reused as it is. With one, start and end
					// are both rewritten, and only a deleted left side or start value is an error.
					if (siCast.GetStart() == null)
					{
						if (newWhat == null)
						{
							throw new Exception(ErrorFactory2.Format("Deleting the left or right expression of SqlCondition is not supported."));
						}

						if (newWhat != siCast.GetLeft())
						{
							return new ComparisonExpression(newWhat, siCast.GetOperator(), siCast.GetModifier(), null, siCast.GetEnd());
						}
					}
					else
					{
						SchemaNode newStartVal = Rewrite(siCast.GetStart());
						SchemaNode newEndVal = Rewrite(siCast.GetEnd());

						if (newWhat == null || newStartVal == null)
						{
							throw new Exception(ErrorFactory2.Format("Deleting the left or right expression of SqlCondition is not supported."));
						}

						if (newWhat != siCast.GetLeft() || newStartVal != siCast.GetStart() || newEndVal != siCast.GetEnd())
						{
							return new ComparisonExpression(newWhat, siCast.GetOperator(), siCast.GetModifier(), newStartVal, newEndVal);
						}
					}
				}
				#endregion
			}
			finally
			{
				PopScope();
			}

			#region Result
			return si;
			#endregion
		}
		#endregion

		#region Processing plain collection
		/// <summary>
		/// Items rewritten to null are left out, and any change, including a deletion, makes the
		/// new list the result. Otherwise the original instance is returned so callers can compare
		/// references. Example: for [a, b, c] with b rewritten to null, the result is [a, c].
		/// </summary>
		protected virtual ColumnCollection<T> RewriteList<T>(ColumnCollection<T> si) where T : class
		{
			var res = new ColumnCollection<T>();
			bool modified = false;
			foreach (var item in si)
			{
				var newItem = RewriteAny(item);

				if (newItem != item)
					modified = true;

				if (newItem != null)
					res.Add(newItem);
			}
			var actRes = modified ? res : si;
			return actRes;
		}
		#endregion
		#endregion

		#region Handling methods
		private bool VisitSourceItem(SourceItem si)
		{
			#region Result false => Do not modif.

			bool result = false;

			#endregion

			PushScope(si);
			try
			{
				// For a SELECT the columns, tables and relation are handled first, then the select
				// list, then WHERE, each with currentStep set to its clause.
				if (si is SelectStatement2)
				{
					var si2 = (SelectStatement2)si;
					if (RewriteColumns(si))
					{
						result = true;
					}
					if (RewriteJoins(si))
					{
						result = true;
					}
					if (RewriteRelation(si))
					{
						result = true;
					}

					currentStep = BindingContext.SelectList;

					ColumnCollection<SchemaNode> newItems = RewriteList<SchemaNode>(si2.GetSelectItems());

					if (newItems != si2.GetSelectItems())
					{
						si2.SetSelectItems(newItems, si2.GetSelectMode());
						result = true;
					}

					currentStep = BindingContext.Where;

					TableRef newCond = Rewrite(si2.GetWhere());
					if (newCond != si2.GetWhere())
					{
						si2.SetWhere(newCond);
						result = true;
					}
				}
				else if (si is BinaryOperatorNode)
				{
					var si2 = (BinaryOperatorNode)si;
					var oldVal = si2.GetLeft();
					var oldParam = si2.GetRight();

					// Both sides are visited before being combined, so a change on the left does
					// not skip the right.
					var bwam = VisitNode(oldVal);
					var bpam = VisitNode(oldParam);
					result = bwam || bpam;
				}

				#region CombinedSelect.GroupingBy

				// The grouping, ordering, having and limit steps below run for every source item,
				// not only SELECT.
				if (((DbObject)si).GetDependencies() != null)
				{
					currentStep = BindingContext.GroupBy;
					var newGroupingBys = RewriteList<DependencyEntry>(((DbObject)si).GetDependencies());
					if (newGroupingBys != ((DbObject)si).GetDependencies())
					{
						si.SetDependencies(newGroupingBys);
						result = true;
					}
				}

				#endregion

				#region CombinedSelect.OrderingBy
				currentStep = BindingContext.OrderBy;
				var newOrderingBys = RewriteList<OrderItem>(si.GetOrderItems());
				if (newOrderingBys != si.GetOrderItems())
				{
					si.SetOrderItems(newOrderingBys);
					result = true;
				}
				#endregion

				#region CombinedSelect.Having
				if (si.GetHaving() != null)
				{
					currentStep = BindingContext.Having;
					SchemaNode newHaving = Rewrite(si.GetHaving());

					if (newHaving != si.GetHaving())
					{
						si.SetHaving(newHaving);
						result = true;
					}
				}
				#endregion

				#region CombinedSelect.Limit
				if (si.GetLimit() != null)
				{
					currentStep = BindingContext.Limit;
					SchemaNode newLimit = Rewrite(si.GetLimit());

					if (newLimit != si.GetLimit())
					{
						si.SetLimit(newLimit);
						result = true;
					}
				}
				#endregion
			}
			finally
			{
				PopScope();
			}

			#region result
			return result;
			#endregion
		}

		/// <summary>
		/// Handles statements that are neither source items nor table definitions. It processes
		/// columns, insert rows, the target table, the relation and then any nested source
		/// statement, and returns true if any step changed something.
		/// </summary>
		protected virtual bool RewriteFlags(DbObject si)
		{
			#region Result false => Do not modif.

			bool result = false;

			#endregion

			PushScope(si);
			try
			{
				if (RewriteColumns(si))
				{
					result = true;
				}

				#region Insert values
				if (si is PlainInsertStatement)
				{
					var si2 = (PlainInsertStatement)si;
					// Because of the short-circuit, VALUES rows are rewritten only when the insert
					// has no source query.
					if (si2.GetSource() == null && RewriteInsertValues(si2))
					{
						result = true;
					}
				}
				#endregion

				#region Major callbacks calls
				if (RewriteJoins(si))
				{
					result = true;
				}
				if (RewriteRelation(si))
				{
					result = true;
				}
				if (VisitSubSource(si))
				{
					result = true;
				}
				#endregion
			}
			finally
			{
				PopScope();
			}

			#region Tail
			return result;
			#endregion
		}

		/// <summary>
		/// Only CreateTableQuery and TableDefinition are handled. For any other node only the scope
		/// push and pop happen and false is returned.
		/// </summary>
		protected virtual bool RewriteSource(DbObject si)
		{
			#region result

			bool result = false;

			#endregion

			PushScope(si);
			try
			{
				if (si is CreateTableQuery)
				{
					if (RewriteJoins(si))
					{
						result = true;
					}
					var si2 = (CreateTableQuery)si;
					ColumnCollection<ColumnSpec> oldColumns = si2.GetColumnSpecs();
					ColumnCollection<ColumnSpec> newColumns = RewriteList<ColumnSpec>(oldColumns);
					if (newColumns != oldColumns)
					{
						si2.SetColumnSpecs(newColumns);
						result = true;
					}
				}
				else if (si is TableDefinition)
				{
					if (RewriteJoins(si))
					{
						result = true;
					}
					var si2 = (TableDefinition)si;
					SpecBase spec = si2.CollectNames();
					// A rename only has its target table rewritten; other definitions have their
					// column specs rewritten.
					if (spec is RenameTableStatement)
					{
						var rename = (RenameTableStatement)spec;
						MappingSpec oldTable = rename.GetTable();
						MappingSpec newTable = Rewrite(oldTable);
						if (newTable != oldTable)
						{
							rename.SetTable(newTable);
							result = true;
						}
					}
					else
					{
						ColumnCollection<ColumnSpec> oldColumns = spec.GetColumnSpecs();
						ColumnCollection<ColumnSpec> newColumns = RewriteList<ColumnSpec>(oldColumns);
						if (newColumns != oldColumns)
						{
							spec.SetColumnSpecs(newColumns);
							result = true;
						}
					}
				}
			}
			finally
			{
				PopScope();
			}

			#region Tail
			return result;
			#endregion
		}

		private bool RewriteColumns(DbObject si)
		{
			#region result

			bool result = false;

			#endregion

			currentStep = BindingContext.From;

			#region FromClause modifs
			ColumnCollection<NamedReference> oldFromClause = si.GetDefinitionColumns();
			// The definition columns are written back only when RewriteList returned a new list.
			ColumnCollection<NamedReference> newFromClause = RewriteList<NamedReference>(oldFromClause);
			if (newFromClause != oldFromClause)
			{
				si.ApplyColumns(newFromClause);
				result = true;
			}
			#endregion

			#region Tail
			return result;
			#endregion
		}

		/// <summary>
		/// Rows are edited in place. Each changed cell is stored back in its row array. When the
		/// old cell is also in the expression list, that entry is replaced by the new value, or
		/// removed if the new value is not a RowMatch. Example: a cell changed from RowMatch r to a
		/// constant removes r from the list.
		/// </summary>
		private bool RewriteInsertValues(PlainInsertStatement si)
		{
			#region result

			bool result = false;

			#endregion

			currentStep = BindingContext.Values;

			#region Row values modifs
			ColumnCollection<RowMatch> oldValsCollection = ((DbObject)si).GetExpressions();
			ColumnCollection<SchemaNode[]> newValsCollection = si.GetRows();
			if (newValsCollection != null)
			{
				for (int rowIter = 0; rowIter < newValsCollection.GetCount(); rowIter++)
				{
					SchemaNode[] newRow = newValsCollection.GetItem(rowIter);
					for (int colIter = 0; colIter < newRow.Length; colIter++)
					{
						SchemaNode oldVal = newRow[colIter];
						SchemaNode newVal = Rewrite(oldVal);

						if (newVal != oldVal)
						{
							result = true;
							if (oldValsCollection != null && oldVal is RowMatch)
							{
								var valIndex = oldValsCollection.IndexOf((RowMatch)oldVal);
								// -1 means the old cell is not in the expression list, so only the
								// row array is updated.
								if (valIndex > -1)
								{
									if (newVal is RowMatch)
									{
										oldValsCollection.SetItem(valIndex, (RowMatch)newVal);
									}
									else
									{
										oldValsCollection.RemoveAt(valIndex);
									}
								}
							}
							newRow[colIter] = newVal;
						}
					}
				}

				if (result)
				{
					// The same collection object is passed back, and only when something changed.
					si.SetRows(newValsCollection);
				}
			}
			#endregion

			#region Tail
			return result;
			#endregion
		}

		private bool RewriteRelation(DbObject si)
		{
			#region result

			bool result = false;

			#endregion

			currentStep = BindingContext.Relation;

			// The relation is rewritten under step Relation, and a different result is handed to
			// AddRelation.
			TableRef newRelation = Rewrite(si.GetRelation());
			if (newRelation != si.GetRelation())
			{
				si.AddRelation(newRelation);
				result = true;
			}

			#region Tail
			return result;
			#endregion
		}

		protected bool RewriteJoins(DbObject si)
		{
			#region result

			bool result = false;

			#endregion

			currentStep = BindingContext.Tables;

			// A SELECT rewrites its whole table list; other statements rewrite their single target
			// table, if they have one.
			if (si is SelectStatement2)
			{
				var si2 = (SelectStatement2)si;
				ColumnCollection<MappingSpec> newTables = RewriteList<MappingSpec>(si2.CollectNames());
				if (newTables != si2.CollectNames())
				{
					si2.SetTables(newTables);
					result = true;
				}
			}
			else if (si.GetIdentifier() != null)
			{
				MappingSpec newIdentifier = Rewrite(si.GetIdentifier());
				if (newIdentifier != si.GetIdentifier())
				{
					si.SetIdentifier(newIdentifier);
					result = true;
				}
			}

			#region Tail
			return result;
			#endregion
		}

		/// <summary>
		/// Only insert, query-block and delete statements are checked for a nested source. Any
		/// other type, or a null source, gives false.
		/// </summary>
		private bool VisitSubSource(DbObject si)
		{
			currentStep = BindingContext.Source;
			SourceItem source = null;

			if (si is InsertStatement2)
			{
				source = ((InsertStatement2)si).GetSource();
			}
			else if (si is QueryBlock)
			{
				source = ((QueryBlock)si).GetSource();
			}
			else if (si is DeleteStatement3)
			{
				source = ((DeleteStatement3)si).GetSource();
			}

			if (source != null)
			{
				return VisitNode(source);
			}
			return false;
		}
		#endregion

		#region Utils
		/// <summary>
		/// Saves the caller's node and step, makes si current, and dispatches by type: source items
		/// first, then table-definition kinds, then everything else. Restoring afterwards keeps an
		/// inner clause's currentStep from leaking into the caller.
		/// </summary>
		protected virtual bool VisitNode(DbObject si)
		{
			#region result

			bool result = false;

			#endregion

			stateStack.Push(new RewriteState(currentNode, currentStep));
			currentNode = si;

			if (si is SourceItem)
			{
				result = VisitSourceItem((SourceItem)si);
			}
			else if (si is CreateTableQuery || si is TableDefinition || si is TableFunctionReference || si is ViewDefinition)
			{
				result = RewriteSource(si);
			}
			else
			{
				result = RewriteFlags(si);
			}

			RewriteState state = stateStack.Pop();
			currentStep = state.Step;
			currentNode = state.Node;

			#region Tail
			return result;
			#endregion
		}

		/// <summary>
		/// The first matching type wins. Objects of any other type are returned as they are, which
		/// RewriteList counts as no change.
		/// </summary>
		protected T RewriteAny<T>(T si) where T : class
		{
			if (si is NamedReference)
				return (T)(object)Rewrite((NamedReference)(object)si);
			if (si is MappingSpec)
				return (T)(object)Rewrite((MappingSpec)(object)si);
			if (si is SchemaNode)
				return (T)(object)Rewrite((SchemaNode)(object)si);
			if (si is OrderItem)
				return (T)(object)Rewrite((OrderItem)(object)si);
			if (si is ColumnSpec)
				return (T)(object)Rewrite((ColumnSpec)(object)si);
			if (si is DependencyEntry)
				return (T)(object)Rewrite((DependencyEntry)(object)si);
			return si;
		}

		protected void PushScope(ColumnTarget si)
		{
			scopeStack.Add(si);
		}
		/// <summary>
		/// Returns the most recently pushed node, or null on an empty stack.
		/// </summary>
		protected ColumnTarget PeekScope()
		{
			int curDepth = scopeStack.GetCount();
			return curDepth == 0 ? null : scopeStack.GetItem(curDepth - 1);
		}
		protected void PopScope()
		{
			scopeStack.RemoveItem(scopeStack.GetCount() - 1);
		}
		#endregion

	}

	/// <summary>
	/// Clears the database name and alias from table specs unless the constructor keeps them, and
	/// maps column type names, sizes and scales through the supplied data access.
	/// </summary>
	internal class SchemaQualifier : BaseRewriter
	{ 
	  protected internal RealDbDataAccess schemaMapper = null;
	  private bool keepDatabaseName = false;
	  private bool keepDatabaseAlias = false;
    public SchemaQualifier(RealDbDataAccess dataAccess, bool databaseName, bool databaseAlias)
    {
      this.schemaMapper = dataAccess;
      keepDatabaseName = databaseName;
      keepDatabaseAlias = databaseAlias;
    }

    /// <summary>
    /// Computed columns and named expressions are rebuilt from their owner with the database part
    /// adjusted and are not passed to the base, so their children are not walked. Both branches
    /// return a new instance, so each such reference counts as changed.
    /// </summary>
    protected override NamedReference Rewrite(NamedReference si)
    {
      if (si is ComputedColumn)
      {
        var siCast = (ComputedColumn)si;
        return new ComputedColumn(SetupDbName(siCast.GetOwner()));
      }
      else if (si is NamedExpression)
      {
        var siCast = (NamedExpression)si;
        if (siCast.IsDelimited())
        {
          // Delimited expressions keep their alias.
          return new NamedExpression(SetupDbName(siCast.GetOwner()), siCast.GetName(), siCast.GetAlias(), siCast.GetReferencedNode());
        }
        return new NamedExpression(SetupDbName(siCast.GetOwner()), siCast.GetName(), siCast.GetReferencedNode());
      }
      return base.Rewrite(si);
    }

    protected override MappingSpec Rewrite(MappingSpec si)
    {
      MappingSpec result;
      // The database part is adjusted before the base walk. If SetupDbName built a new spec, that
      // spec is returned even when the base changes nothing, so the change is reported.
      result = base.Rewrite(SetupDbName(si));
      return result;
    }

    protected override ColumnSpec Rewrite(ColumnSpec si)
    {
      // Column specs are edited in place. Because the same object is returned, RewriteList does
      // not count these edits as changes. Example: a numeric column with precision 10 and scale 2
      // calls ResolveNames(name, "10", "10", "2", flag).
      if (!StringUtil.IsNullOrEmpty(si.TypeName))
      {
        int typeCode = RealDbDataAccess.GetTypeCodeFromName(si.TypeName);
        var isUnsigned = RealDbDataAccess.IsUnsignedType(typeCode);
        if(RealDbDataAccess.IsDateTimeType(typeCode))
        {
          // For date and time types the precision is passed as both size and scale, entry 2 of the
          // result becomes the precision, and the scale is cleared.
          string[] tmp = ResolveNames(si.TypeName, si.Precision, null, si.Precision, isUnsigned);
          si.TypeName = tmp[0];
          si.Precision = tmp[2];
          si.Scale = "";
        }
        else
        {
          string[] tmp = ResolveNames(si.TypeName, si.Precision, si.Precision, si.Scale, isUnsigned);
          si.TypeName = tmp[0];
          si.Precision = tmp[1];
          si.Scale = tmp[2];
        }
      }
      var res = base.Rewrite(si);
      return res;
    }
    protected virtual string[] ResolveNames(string typeName, string size, string precision, string scale, bool isUnsigned)
    {
      // -1 is passed as the fallback for each number. The caller reads entry 0 as the type name
      // and entries 1 and 2 as precision and scale.
      int sizeValue = StringUtil.ToInt(size, -1);
      int precisionValue = StringUtil.ToInt(precision, -1);
      int scaleValue = StringUtil.ToInt(scale, -1);
      ColumnOptions st = schemaMapper.FindMatchingDataType(typeName, sizeValue, precisionValue, scaleValue, isUnsigned);
      var res = RealDbDataAccess.BuildTypeArgs(st, sizeValue, precisionValue, scaleValue);
      return res;
    }
    /// <summary>
    /// A new spec is built only when clearing actually changes the database name or alias. If both
    /// are kept, or already null, the same instance comes back. Example: with keepDatabaseName
    /// false, a spec naming a database gives a copy with a null database and every other part
    /// copied.
    /// </summary>
    private MappingSpec SetupDbName(MappingSpec si)
    {
      if (si != null)
      {
        var dbName = si.GetDatabaseName();
        var dbAlias = si.GetDatabaseAlias();
        if (!keepDatabaseName)
        {
          dbName = null;
        }
        if (!keepDatabaseAlias)
        {
          dbAlias = null;
        }
        if (!StringUtil.AreEqual(dbName, si.GetDatabaseName()) || !StringUtil.AreEqual(dbAlias, si.GetDatabaseAlias()))
        {
          return MappingSpec.Create(dbName, dbAlias, si.GetObjectName()).WithSchemaName(si.GetSchemaName()).WithBinding(si.GetBinding()).WithJoined(si.GetJoined()).WithSubquery(si.GetSubquery()).WithValuesTable(si.GetValuesTable()).WithOptions(si.GetOptions()).WithHints(si.GetHints()).Build();
        }
      }
      return si;
    }
  }
}

/*
 * Wraps a comparison predicate as a filter node that can both evaluate itself on elements and
 * render itself as SQL filter text for a plan. The constructor picks one of the nested
 * ComparisonOperator strategies from the predicate's ComparisonKind. Prepare hands that operator
 * the compilation context and the F() and x() nodes, and ApplyOperator then sends every evaluation
 * through it. The operator's context and literal flags are only set in Initialize, so Prepare must
 * run before any evaluation. BuildPredicate produces a PivotFilterSet: IN forms may be expanded
 * into sliced IN or equality clauses, and otherwise the predicate is formatted, possibly after
 * inlining cached values and remapping correlated columns, with a constant result and an optional
 * range Disjunction attached.
 */
namespace DataProvider {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlTypes;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	
	/// <summary>
	/// Represents a comparison predicate
	/// </summary>
	internal class ComparisonFilter: BaseFilter, IExpression, IMatchable {
		/// <summary>
		/// Read from the predicate once at construction. It drives the operator choice,
		/// IsInOperator, IsUnconstrainedEqual and the mirrored kind in BuildCorrelation.
		/// </summary>
		private ComparisonKind operatorKind;
		/// <summary>
		/// The strategy chosen in the constructor; ApplyOperator delegates every evaluation to it.
		/// </summary>
		private ComparisonOperator comparisonOperator;
		/// <summary>
		/// Taken from the constructor's assignment argument; when set, IsAssignment is true
		/// whatever the base class reports.
		/// </summary>
		private bool forceAssignment;
		/// <summary>
		/// May be null. When it is set, IsReturn is true and GetKind reads from it.
		/// </summary>
		private Projection projection;
		/// <summary>
		/// Set only by the kind switch, and not for kinds i and h, the unknown fallback or the
		/// literal-operand case. BuildPredicate inlines cached values and correlations only when
		/// this is true.
		/// </summary>
		private bool usesStrategy = false;
		
		/// <summary>
		/// Initializes a new instance of the ComparisonFilter class.
		/// </summary>
		/// <param name="predicate">The comparison predicate.</param>
		/// <param name="parent">The parent expression.</param>
		/// <param name="sourceRef">The projection the filter refers to.</param>
		/// <param name="assignment">Whether the filter is treated as an assignment.</param>
		public ComparisonFilter(ComparePredicate predicate, IExpression parent, Projection sourceRef, bool assignment): base(predicate.rr(), parent, predicate) {
			operatorKind = predicate.d();
			projection = sourceRef;
			forceAssignment = assignment;
			
			// HasLiteralOperand is tested before the kind switch, so a kind-m predicate that
			// satisfies it gets ContainsMembershipOperator instead of MembershipOperator, and
			// usesStrategy stays false.
			if (this.HasLiteralOperand()) {
				comparisonOperator = new ContainsMembershipOperator();
			} else {
				ComparisonKind kind = operatorKind;
				// Kinds aN and bf both map to the same equality operator.
				if (kind.Equals(ComparisonKind.aN) || kind.Equals(ComparisonKind.bf)) {
					comparisonOperator = new EqualOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.bc)) {
					comparisonOperator = new GreaterThanOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.b)) {
					comparisonOperator = new GreaterOrEqualOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.e)) {
					comparisonOperator = new LessThanOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.c)) {
					comparisonOperator = new LessOrEqualOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.g)) {
					comparisonOperator = new NotEqualOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.i)) {
					// Kinds i and h use the unconstrained variants, which compare empty operands
					// instead of returning Unknown, and they leave usesStrategy false.
					comparisonOperator = new UnconstrainedEqualOperator();
				} else if (kind.Equals(ComparisonKind.h)) {
					comparisonOperator = new UnconstrainedNotEqualOperator();
				} else if (kind.Equals(ComparisonKind.l)) {
					comparisonOperator = new LikeOperator("\\");
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.m)) {
					comparisonOperator = new MembershipOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.n)) {
					comparisonOperator = new NonMembershipOperator();
					usesStrategy = true;
				} else if (kind.Equals(ComparisonKind.j)) {
					comparisonOperator = new FalseOperator();
					usesStrategy = true;
				} else {
					// Any kind not listed gets UnknownOperator, so every evaluation of this filter
					// yields Unknown.
					comparisonOperator = new UnknownOperator();
				}
			}
		}

		public bool UsesStrategy() {
			bool result = this.usesStrategy;
			return result;
		}
		
		public override Projection GetSourceRef() {
			Projection result = this.projection;
			return result;
		}
		
		/// <summary>
		/// Gets the operator type.
		/// </summary>
		public ComparisonKind GetOperatorCode() {
			ComparisonKind result = this.operatorKind;
			return result;
		}
		
		public bool HasLiteralOperand() {
			// True only when Mi() is a ComparePredicate of kind m whose C() is a SourceExpression.
			// The constructor and the first branch of BuildPredicate both use this same test.
			bool result = this.Mi() is ComparePredicate && ((ComparePredicate)this.Mi()).C() is SourceExpression && ((ComparePredicate)this.Mi()).d() == ComparisonKind.m;
			return result;
		}
		
		public bool IsInOperator() {
			bool result = this.operatorKind == ComparisonKind.m;
			return result;
		}
		
		public bool IsUnconstrainedEqual() {
			bool result = this.operatorKind == ComparisonKind.i;
			return result;
		}
		

		#region BaseFilter Members
		
		/// <summary>
		/// Prepares the comparison operator for the given compilation context.
		/// </summary>
		/// <param name="context"></param>
		public override void Prepare(ICompilationContext context) {
			base.Prepare(context);
			// Initialize stores the context and records whether F() and x() are literals. The
			// operator reads both on first evaluation, so this call has to come before any
			// ApplyOperator.
			comparisonOperator.Initialize(context, this.F(), this.x());

			// When either F() or x() is a leaf and the filter is neither a return nor an
			// assignment, BooleanLiteral.True is appended to the filter.
			bool alwaysTrue = (this.F().IsLeaf() || this.x().IsLeaf()) && (!this.IsReturn() && !this.IsAssignment());
			if (alwaysTrue) {
				this.Append(BooleanLiteral.True);
			}
		}
		
		public override bool IsConstant() {
			bool result = true;
			
			return result;
		}

		public override void Reset() {
			// Every node of the subtree is reset before the base state. The using block disposes
			// the enumerator even if a child's Reset throws.
			using (ItemEnumerator<IBaseNode> children = this.GetSubtree().CreateEnumerator()) {
				while (children.MoveNext()) {
					IBaseNode child = children.Current;
					child.Reset();
				}
			}
			base.Reset();
		}
		
		public override bool IsAssignment() {
			bool result = base.IsAssignment() || forceAssignment;
			return result;
		}
		
		public override bool IsReturn() {
			// Any attached projection makes the filter a return, whatever the base reports.
			bool result = projection != null || base.IsReturn();
			return result;
		}
		
		public override string GetKind() {
			// Both the projection and its g() result are null-checked, so a missing one gives null
			// instead of an exception.
			string result = projection == null ? null : projection.g() == null ? null : projection.g().U();
			return result;
		}
		#endregion

		/// <summary>
		/// pushDown and value are threaded through three paths: a literal-operand IN expanded
		/// through its InFilter, a plain IN whose ExpressionGroup list is sliced, and a general
		/// path that formats the possibly rewritten predicate. value starts as null when pushing
		/// down and true otherwise. Later steps set it to false when no values or no filter text
		/// are available.
		/// </summary>
		internal PivotFilterSet BuildPredicate(PlanBuilder plan, bool pushDown, QualifiedName table, CorrelationMap correlations, FieldSet cachedFields, ICompilationContext context, bool limited, HashSet<QualifiedName> tables) {
			// An unconstrained-equal filter (kind i) is not pushed down when a table set is given
			// and this table is absent from it. A null set leaves pushDown as it was.
			if (pushDown && this.IsUnconstrainedEqual() && tables != null && !tables.Contains(table))
				pushDown = false;

			bool? value;
			if (pushDown)
				value = null;
			else
				value = new Boolean?(true);

			if (this.HasLiteralOperand()) {
				IBaseNode left = this.F();
				IBaseNode right = this.x();
				
				// First form: x() is an InFilter and F() a typed node. It is expanded only when
				// the owner alias of F() matches the table alias, ignoring case.
				if (right is InFilter && left is ITypeNode) {
					if (StringHelper2.EqualsIgnoreCase(((ITypeNode)left).GetOwner().GetAlias(), table.GetAlias())) {
						// Against a resolved plan with pushDown set, True is appended and control
						// falls through to the general path. Otherwise the filter is expanded only
						// if it matches nothing in the plan's by-list.
						if (pushDown && plan.IsResolved())
							this.Append(BooleanLiteral.True);
						else if (!this.MatchesAny(plan.GetList(ArgumentKind.by))) {
							// Expansion always pushes down and leaves the result open.
							pushDown = true;
							value = null;
							Expression column = ((ComparePredicate)this.Mi()).r();
							Expression[] columns = {column};
							string filterSql = null;
							object slicing = plan.GetCached((IProvider)this.Mi());
							// A cached SlicingSpec with a mode splits the IN values into several
							// clauses. Without one, the InFilter supplies the whole SQL tail.
							if (slicing is SlicingSpec && ((SlicingSpec)slicing).HasMode()) {
								((InFilter)right).GetQueryContext();
								// EnableLimit runs in finally, so it happens even when reading
								// values or slicing throws. If slicing returns null because there
								// are no values, filterSql is still null and the IN (NULL)
								// fallback below applies.
								try {
									RecordList2<RecordList2<Expression>> values = ((InFilter)right).GetInValues(limited);
									PivotFilterSet sliced = this.BuildSlicedFilter((SlicingSpec)slicing, columns, values, pushDown, value);
									if (sliced != null)
										return sliced;
								} finally {
									((InFilter)right).EnableLimit();
								}
							} else {
								filterSql = ((InFilter)right).GetFilterSql(limited);
							}

							// No filter text leads to a constant false clause of the form
							// "<column> IN (NULL)".
							if (filterSql == null) {
								value = new Boolean?(false);
								filterSql = "IN (NULL)";
							}
							SqlBuilder sql = new SqlBuilder();
							IdentifierFormatter formatter = IdentifierFormatter.I();
							// The column text from the formatter's AO is followed by one space and
							// the filter text.
							sql.NM(formatter.AO(column));
							sql.NM(" ").NM(filterSql);
							return new PivotFilterSet(pushDown, sql.ToString(), value, null);
						}
					}
				} else if (right is IndexedInFilter && left is InTargetList) {
					if (pushDown && plan.IsResolved())
						this.Append(BooleanLiteral.True);
					else if (!this.MatchesAny(plan.GetList(ArgumentKind.by))) {
						pushDown = true;
						value = null;
						InTargetList targets = (InTargetList)left;
						Expression[] columns = targets.BuildValues(QueryExecModel.m((EvdeFenStatement)context.GetFactory()));
						if (columns != null) {
							((InFilter)right).GetQueryContext();
							try {
								RecordList2<RecordList2<Expression>> values = ((InFilter)right).GetInValues(limited);
								PivotFilterSet sliced = this.BuildSlicedFilter(new SlicingSpec(SlicingSpec.SlicingMode.o, -1), columns, values, pushDown, value);
								if (sliced != null)
									return sliced;
							} finally {
								((InFilter)right).EnableLimit();
							}
						}
						// Reached when BuildValues returns null or slicing yields nothing. The
						// general path then formats the original predicate with pushDown set and a
						// false result.
						value = new Boolean?(false);
					}
				}
			} else if (this.IsInOperator()) {
				IBaseNode leftOperand = this.F();
				if (leftOperand is ITypeNode) {
					if (StringHelper2.EqualsIgnoreCase(((ITypeNode)leftOperand).GetOwner().GetAlias(), table.GetAlias())) {
						Object slicing = plan.GetCached((IProvider)this.Mi());
						if (slicing is SlicingSpec && ((SlicingSpec)slicing).HasMode()) {
							if (limited)
								value = new Boolean?(false);
							else {
								Expression list = ((ComparePredicate)this.Mi()).C();
								if (list is ExpressionGroup) {
									Expression column = ((ComparePredicate)this.Mi()).r();
									Expression[] columns = {column};
									Expression[] items = ((ExpressionGroup)list).q();
									RecordList2<RecordList2<Expression>> values = new RecordList2<RecordList2<Expression>>();
									foreach (Expression item in items) {
										RecordList2<Expression> row = new RecordList2<Expression>();
										row.Add(item);
										values.Add(row);
									}
									PivotFilterSet sliced = this.BuildSlicedFilter((SlicingSpec)slicing, columns, values, pushDown, value);
									if (sliced != null)
										return sliced;
								}
							}
						}
					}
				}
			}

			// General path. It is reached by every case not returned above, including fallthroughs
			// from the IN branches.
			ComparePredicate comparison = (ComparePredicate)this.Mi();
			bool isMembership = false;
			
			// Only filters that are not pushed down and have usesStrategy are rewritten. Any
			// change, whether a new instance or null, forces pushDown. Null means a cached operand
			// was empty, which fixes the result as false. A rewritten predicate whose d() is kind
			// m is flagged as membership.
			if (!pushDown && this.UsesStrategy()) {
				comparison = this.ReplaceCachedOperands(comparison, cachedFields);
				comparison = this.ApplyCorrelation(comparison, correlations);
				if (comparison != this.Mi()) {
					pushDown = true;
					isMembership = comparison != null && comparison.d() == ComparisonKind.m;
					value = comparison != null ? null : new Boolean?(false);
				}
			}
			
			// A result that is still open may be fixed here when both operands are literals.
			value = this.ResolveConstantResult(value);
			// The correlation Disjunction is built on every path that reaches this line and may be
			// null.
			PivotFilterSet result = new PivotFilterSet(pushDown, IdentifierFormatter.I().AA(comparison), value, this.BuildCorrelation(correlations, context), isMembership);

			return result;
		}

		/// <summary>
		/// Only a null value is resolved. It requires F() and x() to both be literals and neither
		/// to be a SubQueryOperatorBase. The filter is evaluated with Wrap(null) and compared by
		/// reference with BooleanLiteral.True, so False and Unknown both give false. An exception
		/// during evaluation leaves the value null.
		/// </summary>
		private bool? ResolveConstantResult(bool? value) {
			if (value == null) {
				IBaseNode left = F();
				IBaseNode right = x();
				if (right.IsLiteral() && left.IsLiteral() && !(right is SubQueryOperatorBase || left is SubQueryOperatorBase)) {
					try {
						IElement evaluated = Wrap(null);
						value = evaluated == (IElement)BooleanLiteral.True ? true : false;
					} catch (Exception) {
						// Ignore
					}
				}
			}

			return value;
		}

		/// <summary>
		/// A side that is in cachedFields and is a CacheLeafNode is replaced by a ValueExpression
		/// carrying its cached depth and value. If either cached element is empty, null is returned
		/// at once. Nulling predicate records that a new ComparePredicate must be built from the
		/// updated sides and the original kind. With no replacement, the same instance is returned,
		/// which is how BuildPredicate detects that nothing changed.
		/// </summary>
		private ComparePredicate ReplaceCachedOperands(ComparePredicate predicate, FieldSet cachedFields) {
			IBaseNode leftNode = this.F();
			IBaseNode rightNode = this.x();
			Expression left = predicate.r();
			Expression right = predicate.C();
			ComparisonKind kind = predicate.d();

			if (cachedFields.Contains((IExpression)leftNode) && leftNode is CacheLeafNode) {
				IElement cached = leftNode.Wrap(null);
				if (cached.IsEmpty()) {
					return null;
				}
				left = new ValueExpression(new SqlValue(cached.GetDepth(), cached.GetValue()));
				predicate = null;
			}

			if (cachedFields.Contains((IExpression)rightNode) && rightNode is CacheLeafNode) {
				IElement cached = rightNode.Wrap(null);
				if (cached.IsEmpty()) {
					return null;
				}
				right = new ValueExpression(new SqlValue(cached.GetDepth(), cached.GetValue()));
				predicate = null;
			}

			return predicate == null ? new ComparePredicate(left, kind, right) : predicate;
		}

		private ComparePredicate ApplyCorrelation(ComparePredicate predicate, CorrelationMap correlations) {
			// A new predicate is produced only when both sides map. With no correlations, or when
			// either MapOperand returns null, the input instance, null included, is returned
			// unchanged.
			if (predicate != null && correlations != null && correlations.KeyCount() > 0) {
				Expression left = MapOperand(this.F(), predicate.r(), correlations);
				if (left != null) {
					Expression right = MapOperand(this.x(), predicate.C(), correlations);

					if (right != null)
						return new ComparePredicate(left, predicate.d(), right);
				}
			}

			return predicate;
		}

		/// <summary>
		/// Literal typed nodes and literal InTargetLists keep their expression. A non-literal typed
		/// node found in the map becomes a ColumnExpression on the mapped node's owner and name.
		/// Anything else returns null, which cancels the whole rewrite.
		/// </summary>
		private Expression MapOperand(IBaseNode node, Expression expression, CorrelationMap correlations) {
			if (node is ITypeNode) {
				if (node.IsLiteral())
					return expression;
				ITypeNode typeNode = (ITypeNode)node;
				// CorrelationMap keys compare by name and then owner alias, ignoring case, so the
				// lookup matches on those and not on node identity.
				if (correlations.ContainsKey(typeNode)) {
					ITypeNode mapped = correlations.Get22(typeNode);
					return new ColumnExpression(mapped.GetOwner(), mapped.GetName());
				}
			} else if (node is InTargetList && node.IsLiteral()) {
				return expression;
			}
			return null;
		}

		private void AddInClause(RecordList2<PivotFilterClause> clauses, RecordList2<RecordList2<Expression>> values, Expression[] columns, bool pushDown, bool? value) {
			ComparePredicate predicate = ComparisonFilter.BuildInPredicate(columns, values);
			clauses.Add(new PivotFilterClause(pushDown, IdentifierFormatter.I().AA(predicate), value, true));
		}

		private static ComparePredicate BuildInPredicate(Expression[] columns, RecordList2<RecordList2<Expression>> values)
		{
			// With one column, each row contributes its first item; for example, column A with
			// rows [1] and [2] gives A IN (1, 2). With several columns, the columns and each row
			// are wrapped in ExpressionGroups, as in (A, B) IN ((1, 2), (3, 4)).
			int count = columns.Length;
			bool isTuple = count > 1;
			Expression[] items = new Expression[values.Length()];
			for (int index = 0; index < values.Length(); index++) {
				RecordList2<Expression> row = values.GetAt(index);

				if (isTuple) {
					// Row item k lines up with columns[k] inside the tuple.
					Expression[] rowItems = row.ToTypedArray(typeof(Expression));
					items[index] = new ExpressionGroup(rowItems);
				} else {
					items[index] = row.GetAt(0);
				}
			}

			Expression left;
			if (isTuple) {
				left = new ExpressionGroup(columns);
			} else {
				left = columns[0];
			}

			Expression list = new ExpressionGroup(items);

			ComparePredicate predicate = new ComparePredicate(left, ComparisonKind.m, list);
			return predicate;
		}

		/// <summary>
		/// Returns null for null or empty values so that callers fall back to another path. In
		/// range mode, rows are grouped into IN clauses of GetSliceCount rows, plus a final partial
		/// batch. In the other mode, each row becomes its own clause.
		/// </summary>
		private PivotFilterSet BuildSlicedFilter(SlicingSpec spec, Expression[] columns, RecordList2<RecordList2<Expression>> values, bool pushDown, bool? value) {
			if (values != null && values.Length() > 0) {
				RecordList2<PivotFilterClause> clauses = new RecordList2<PivotFilterClause>();
				bool strict = spec.IsStrict();

				if (spec.IsRange()) {
					RecordList2<RecordList2<Expression>> batch = new RecordList2<RecordList2<Expression>>();
					using (ItemEnumerator<RecordList2<Expression>> rows = values.CreateEnumerator()) {
						while (rows.MoveNext()) {
							RecordList2<Expression> row = rows.Current;
							batch.Add(row);

							// With a count of 2, five rows give batches of 2, 2 and 1. A count of
							// -1 never matches any length, so all rows end up in the single final
							// batch.
							if (batch.Length() == spec.GetSliceCount()) {
								this.AddInClause(clauses, batch, columns, pushDown, value);
								// Clearing is harmless because AddInClause has already copied the
								// rows' expressions into new arrays and formatted the clause text.
								batch.Clear();
							}
						}
					}

					if (batch.Length() > 0) {
						this.AddInClause(clauses, batch, columns, pushDown, value);
					}
				} else {
					using (ItemEnumerator<RecordList2<Expression>> rows = values.CreateEnumerator()) {
						while (rows.MoveNext()) {
							RecordList2<Expression> row = rows.Current;
							Expression item = row.GetAt(0);
							Expression column = columns[0];
							// Equality on the first column starts the condition, and each further
							// column is joined to it through CompareOperator.b, with row item k
							// paired to columns[k].
							Predicate condition = new ComparePredicate(column, ComparisonKind.aN, item);
							for (int position = 1; position < row.Length(); position++) {
								item = row.GetAt(position);
								column = columns[position];
								ComparePredicate term = new ComparePredicate(column, ComparisonKind.aN, item);
								condition = new BinaryPredicate(condition, CompareOperator.b, term);
							}

							clauses.Add(new PivotFilterClause(pushDown, IdentifierFormatter.I().AA(condition), value, true));
						}
					}
				}

				// The combined flag is set only for strict specs whose slice count is -1 or
				// greater than 1.
				bool combined = strict && (spec.GetSliceCount() == -1 || spec.GetSliceCount() > 1);
				PivotFilterSet result = new PivotFilterSet(clauses, combined);
				return result;
			}
			return null;
		}

		private Disjunction BuildCorrelation(CorrelationMap correlations, ICompilationContext context) {
			// Runs only when the options' v() flag is set. It needs both F() and x() to be typed
			// nodes with a literal, non-subquery side, and the right side is checked first. The
			// other side becomes the column. In every other case the result is null.
			if (context.GetOptions().v()) {
				ITypeNode valueNode = null;
				ITypeNode column = null;
				ComparisonKind kind = operatorKind;

				if (F() is ITypeNode && x() is ITypeNode) {
					ITypeNode left = (ITypeNode)F();
					ITypeNode right = (ITypeNode)x();
					if (right.IsLiteral() && !(right is SubQueryOperatorBase)) {
						column = left;
						valueNode = right;
					} else if (left.IsLiteral() && !(left is SubQueryOperatorBase)) {
						column = right;
						valueNode = left;
						// With the literal on the left, an ordering operator is mirrored so the
						// range applies to the column side.
						kind = MirrorKind(operatorKind);
					}
				}

				return valueNode == null ? null : BuildCorrelationPair(column, valueNode, correlations, context, kind);
			}

			return null;
		}

		/// <summary>
		/// Swaps bc with e and b with c. These are the pairs the constructor maps to
		/// GreaterThan/LessThan and GreaterOrEqual/LessOrEqual, so a literal on the left with kind
		/// bc is recorded as kind e against the column. Every other kind is returned unchanged.
		/// </summary>
		private static ComparisonKind MirrorKind(ComparisonKind kind) {
			if (kind == ComparisonKind.bc) {
				return ComparisonKind.e;
			} else if (kind == ComparisonKind.b) {
				return ComparisonKind.c;
			} else if (kind == ComparisonKind.e) {
				return ComparisonKind.bc;
			} else if (kind == ComparisonKind.c) {
				return ComparisonKind.b;
			}
			return kind;
		}

		public static Disjunction BuildCorrelationPair(ITypeNode column, ITypeNode valueNode, CorrelationMap correlations, ICompilationContext context, ComparisonKind kind) {
			// The Disjunction holds exactly one Fragment: the value endpoint with the given kind
			// and BoundaryMode.g.
			Fragment fragment = new Fragment(new Endpoint(valueNode, context.GetCache()), kind, BoundaryMode.g);
			FragmentList fragments = new FragmentList();
			fragments.Add(fragment);

			// A correlated column is replaced by its mapped node before its endpoint is built.
			if (correlations != null && correlations.ContainsKey(column)) {
				column = correlations.Get22(column);
			}

			return new Disjunction(new Endpoint(column, context.GetCache()), fragments);
		}

		protected override IElement ApplyOperatorAlias(IElement left, IElement right) {
			IElement result = this.ApplyOperator(left, right);
			return result;
		}

		protected override IElement ApplyOperator(IElement left, IElement right) {
			// Every evaluation goes through the strategy chosen in the constructor.
			IElement result = comparisonOperator.Evaluate(left, right);
			return result;
		}

		/// <summary>
		/// Template for the operators. Evaluate returns Unknown whenever IsNullResult holds, and
		/// otherwise calls the subclass Compare, possibly with the context's alive flag forced on.
		/// </summary>
		abstract class ComparisonOperator
		{
			protected abstract BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context);

			protected ICompilationContext GetContext() {
				ICompilationContext result = context;
				return result;
			}

			protected virtual bool IsNullResult(IElement left, IElement right)
			{
				bool result = left.IsEmpty() || right.IsEmpty();
				return result;
			}

			public LiteralValue Evaluate(IElement left, IElement right)
			{
				if (IsNullResult(left, right)) {
					return BooleanLiteral.Unknown;
				}

				if (firstEvaluation) {
					// Computed once on the first evaluation and reused afterwards even if depths
					// change. It is true when an element with GetDepth() of 5 meets a literal node
					// on the other side; for example, a left depth of 5 with a literal x() sets
					// it.
					overrideFlag = left.GetDepth() == 5 && constantOperands[1] || right.GetDepth() == 5 && constantOperands[0];
					firstEvaluation = false;
				}

				if (overrideFlag) {
					// The prior state is captured before the call and restored in finally, so the
					// forced flag lasts only for this Compare.
					bool previous = context.IsBusy();
					context.SetAlive(overrideFlag);
					try {
						return Compare(left, right, context);
					} finally {
						context.SetAlive(previous);
					}
				}

				return Compare(left, right, context);
			}

			public void Initialize(ICompilationContext compilationContext, IBaseNode left, IBaseNode right) {
				// The context is stored before OnInitialize because LikeOperator's OnInitialize
				// reads it through GetContext. The literal flags are recorded afterwards.
				context = compilationContext;
				OnInitialize(left, right);
				constantOperands[0] = left.IsLiteral();
				constantOperands[1] = right.IsLiteral();
			}

			public virtual void OnInitialize(IBaseNode left, IBaseNode right)
			{
			}
			/// <summary>
			/// Index 0 records whether the left node is a literal, and index 1 the right node.
			/// </summary>
			private bool[] constantOperands = new bool[2];
			private ICompilationContext context;
			private bool firstEvaluation = true;
			private bool overrideFlag;
		}

		sealed class GreaterThanOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) > 0 ? BooleanLiteral.True : BooleanLiteral.False;
				return result;
			}
		}

		sealed class GreaterOrEqualOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) >= 0 ? BooleanLiteral.True : BooleanLiteral.False;
				return result;
			}
		}

		/// <summary>
		/// Not sealed, so UnconstrainedEqualOperator can override only the empty-operand check.
		/// </summary>
		class EqualOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) == 0 ? BooleanLiteral.True : BooleanLiteral.False;
				return result;
			}
		}

		class NotEqualOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) == 0 ? BooleanLiteral.False : BooleanLiteral.True;
				return result;
			}
		}

		sealed class LessThanOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) < 0 ? BooleanLiteral.True : BooleanLiteral.False;
				return result;
			}
		}

		sealed class LessOrEqualOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				BooleanLiteral result = left.CompareTo(right, context) <= 0 ? BooleanLiteral.True : BooleanLiteral.False;
				return result;
			}
		}

		/// <summary>
		/// Returning false lets empty operands reach CompareTo, so the result comes from how
		/// CompareTo orders empty elements instead of being Unknown.
		/// </summary>
		sealed class UnconstrainedEqualOperator: EqualOperator {
			protected override bool IsNullResult(IElement left, IElement right)
			{
				bool result = false;
				return result;
			}
		}

		sealed class UnconstrainedNotEqualOperator: NotEqualOperator {
			protected override bool IsNullResult(IElement left, IElement right)
			{
				bool result = false;
				return result;
			}
		}

		/// <summary>
		/// Turns a LIKE pattern into an anchored regex. Regex metacharacters are escaped, unescaped
		/// % and _ become .* and ., and the escaping of [, ] and ^ is undone so they keep regex
		/// meaning.
		/// </summary>
		sealed class LikeOperator: ComparisonOperator {
			private Regex pattern;
			private string escapeText;
			/// <summary>
			/// Set when OnInitialize built the pattern from a literal x(). Otherwise the pattern is
			/// rebuilt from the right element on every Compare.
			/// </summary>
			private bool patternReady;

			public LikeOperator(string escape)
			{
				this.escapeText = escape;
			}

			private string EscapeRegex(string text)
			{
				// Each matched metacharacter gets a backslash in front ($0 is the whole match), so
				// a.b becomes a\.b.
				string result = ComparisonFilter.RegexSpecialChars.Replace(text, "\\$0");
				return result;
			}

			private string ReplaceUnescaped(string text, string wildcard, string replacement)
			{
				// escapes counts the run of escape characters ending at position. When no escaped
				// wildcard exists, position is -1, the loop does not run and every wildcard is
				// replaced.
				int escapes = 0;
				int position = text.IndexOf(this.escapeText + wildcard);

				for (int index = position; index >= 0; index--) {
					if (!StringSlicer.g(text, index, index + 1).Equals(this.escapeText))
						break;
					escapes++;
				}

				// An odd count means the wildcard after the run is escaped. Wildcards in head are
				// replaced, the wildcard itself is kept literally without its escape, and tail is
				// processed recursively for further occurrences.
				if (escapes % 2 > 0) {
					string head = StringSlicer.g(text, 0, position);
					string tail = this.ReplaceUnescaped(StringSlicer.j(text, position + 2), wildcard, replacement);
					string result = head.Replace(wildcard, replacement) + wildcard + tail;
					return result;
				}
				return text.Replace(wildcard, replacement);
			}

			private string ToRegex(string text)
			{
				// Escaping must come first; otherwise the inserted .* and . would be escaped too.
				// Example: a[bc]% becomes a\[bc\]%, then a\[bc\].*, and finally ^a[bc].*$ once the
				// bracket escapes are removed.
				text = EscapeRegex(text);
				text = ReplaceUnescaped(text, "%", ".*");
				text = ReplaceUnescaped(text, "_", ".");
				text = text.Replace(escapeText + "[", "[");
				text = text.Replace(escapeText + "]", "]");
				text = text.Replace(escapeText + "^", "^");
				string result = "^" + text + "$";
				return result;
			}

			public override void OnInitialize(IBaseNode left, IBaseNode right)
			{
				if (right.IsLiteral()) {
					IElement value = right.Wrap(null);
					BuildPattern(value);
					this.patternReady = true;
				}
			}

			private void BuildPattern(IElement value)
			{
				// A null or empty pattern leaves pattern null, which makes Compare return Unknown.
				if (value == null || value.IsEmpty())
					this.pattern = null;
				else {
					string text = value.GetValue().ToString();
					string expression = this.ToRegex(text);

					RegexOptions options = System.Text.RegularExpressions.RegexOptions.Singleline;
					// IgnoreCase follows the context's alive flag at build time. A pattern built
					// in OnInitialize sees the flag as it stood during Prepare, while one built in
					// Compare sees any value Evaluate forced.
					if (this.GetContext().IsAlive())
						options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

					this.pattern = new Regex(expression, options);
				}
			}

			protected override bool IsNullResult(IElement left, IElement right)
			{
				// Only an empty left side short-circuits. An empty right side still reaches
				// Compare and yields Unknown through the null pattern.
				bool result = left.IsEmpty();
				return result;
			}

			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				if (!this.patternReady)
					BuildPattern(right);

				if (pattern == null)
					return BooleanLiteral.Unknown;
				// The string form of the left value must match as a whole; for example, a% matches
				// apple but not bapple.
				return pattern.IsMatch(left.GetValue().ToString()) ? BooleanLiteral.True : BooleanLiteral.False;
			}
		}

		sealed class FalseOperator: ComparisonOperator {
			/// <summary>
			/// Even empty operands reach Compare here, so this operator always evaluates to False.
			/// </summary>
			protected override bool IsNullResult(IElement left, IElement right)
			{
				bool result = false;
				return result;
			}

			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				return BooleanLiteral.False;
			}
		}

		class MembershipOperator: ComparisonOperator {
			protected virtual bool MatchesValue(IElement value, IElement list, ICompilationContext context)
			{
				// A right element that is not an ExprListNode never matches, which gives False
				// here and True in NonMembershipOperator.
				return list is ExprListNode && ((ExprListNode)list).ContainsEquivalent(value, context);
			}

			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				return this.MatchesValue(left, right, context) ? BooleanLiteral.True : BooleanLiteral.False;
			}
		}

		sealed class ContainsMembershipOperator: MembershipOperator {
			protected override bool MatchesValue(IElement value, IElement list, ICompilationContext context)
			{
				// The right element is cast to OrderedCacheNode and the value is looked up through
				// HasEntry.
				return ((OrderedCacheNode)list).HasEntry(value);
			}
		}

		sealed class NonMembershipOperator: MembershipOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				return this.MatchesValue(left, right, context) ? BooleanLiteral.False : BooleanLiteral.True;
			}
		}

		sealed class UnknownOperator: ComparisonOperator {
			protected override BooleanLiteral Compare(IElement left, IElement right, ICompilationContext context)
			{
				return BooleanLiteral.Unknown;
			}
		}
		/// <summary>
		/// Backslash, % and _ are not in this set, so LIKE escapes and wildcards pass through
		/// EscapeRegex unchanged.
		/// </summary>
		private static Regex RegexSpecialChars = new Regex(@"[\{\}\(\)\[\]\.\+\*\?\^\$\|]");
	}
}

/*
 * Sorts the parts of a session's statement into lists keyed by ExecutionLevel and settles a single
 * CacheDecision along the way. All the work runs in the constructor through Collect, so Groups is
 * complete once the object exists. GetKind and GetMap expose that result, while the other
 * IMappingSource getters return null. IsPushable can also add entries to the level-1 list when it
 * splits a having condition.
 */
using System;

namespace QueryEngine {
	internal sealed class PredicateCollector : IMappingSource {
		/// <summary>
		/// Starts as kind 2. Every update passes kind 1 or 2, so it ends as 1 exactly when a
		/// non-plain field or an index binding was found.
		/// </summary>
		private CacheDecision decision = (CacheDecision)2;
		internal SynchronizedTable<ExecutionLevel, TypedList<object>> Groups = new SynchronizedTable<ExecutionLevel, TypedList<object>>();

		public PredicateCollector(SessionContext context) {
			Collect(context);
		}

		public CacheDecision GetKind() {
			CacheDecision result = decision;
			return result;
		}

		public SessionContext GetTarget() {
			SessionContext result = null;
			return result;
		}

		public TypedList<object> GetValues() {
			TypedList<object> result = null;
			return result;
		}

		public SynchronizedTable<object, object> GetPairs() {
			SynchronizedTable<object, object> result = null;
			return result;
		}

		public SynchronizedTable<ExecutionLevel, TypedList<object>> GetMap() {
			SynchronizedTable<ExecutionLevel, TypedList<object>> result = Groups;
			return result;
		}

		private void Collect(SessionContext context) {
			// With a null context, or a statement whose Z() is null, nothing is collected: Groups
			// stays empty and the decision stays 2.
			SqlText statement = context == null ? null : context.GetSession();
			if (context != null && statement.Z() != null) {
				ColumnSource source = statement.Z();
				if (source is QueryBlock) {
					QueryBlock block = ((QueryBlock)source);
					var fields = block.GetFieldList().n();
					try {
						while (fields.MoveNext()) {
							QueryField field = fields.Current;
							// Only fields with a nested query or a group spec are recorded, each
							// under level 8.
							if (!IsPlainField(field)) {
								UpdateDecision((CacheDecision)1);
								AddItem(field, (ExecutionLevel)8);
							}
						}
					} finally {
						if (fields != null) {
							fields.Dispose();
						}
					}

				} else {
					if (!IsPlainField(source.GetPrimaryField())) {
						UpdateDecision((CacheDecision)1);
						AddItem(source.GetPrimaryField(), (ExecutionLevel)8);
					}
				}

				ColumnList<Binding> indexItems = source.GetIndexItems();
				var bindings = indexItems.n();
				try {
					while (bindings.MoveNext()) {
						Binding binding = bindings.Current;
						UpdateDecision((CacheDecision)1);
						AddItem(binding, (ExecutionLevel)2);
					}
				} finally {
					if (bindings != null) {
						bindings.Dispose();
					}
				}

				// A having condition is marked only when IsPushable rejects it as a whole. The
				// marker is a null item, so level 1 appears as a key without gaining an entry.
				if (source.GetHavingCondition() != null) {
					if (!IsPushable(source.GetHavingCondition())) {
						UpdateDecision((CacheDecision)2);
						AddItem(null, (ExecutionLevel)1);
					}
				}

				if (source.GetJoinList() != null) {
					var joins = source.GetJoinList().n();
					try {
						while (joins.MoveNext()) {
							UpdateDecision((CacheDecision)2);
							AddItem(joins.Current, (ExecutionLevel)3);
						}
					} finally {
						if (joins != null) {
							joins.Dispose();
						}
					}
				}

				// Only a QueryBlock's where condition is checked, and it adds just a null marker
				// at level 4.
				if (source is QueryBlock && ((QueryBlock)source).GetWhereCondition() != null) {
					UpdateDecision((CacheDecision)2);
					AddItem(null, (ExecutionLevel)4);
				}

				if (source.GetSelectItems() != null) {
					var orderItems = source.GetSelectItems().n();
					try {
						while (orderItems.MoveNext()) {
							UpdateDecision((CacheDecision)2);
							AddItem(orderItems.Current, (ExecutionLevel)5);
						}
					} finally {
						if (orderItems != null) {
							orderItems.Dispose();
						}
					}
				}

				if (source.v() != null) {
					UpdateDecision((CacheDecision)2);
					AddItem(source.v(), (ExecutionLevel)6);
				}

				if (source.a() != null) {
					UpdateDecision((CacheDecision)2);
					AddItem(source.a(), (ExecutionLevel)7);
				}
			}
		}

		private bool IsPlainField(QueryField field) {
			bool plain;
			if (field.HasNestedQuery()) {
				plain = false;
			} else {
				if (field.HasGroupSpec()) {
					plain = false;
				} else {
					plain = true;
				}
			}

			return plain;
		}

		/// <summary>
		/// Tests a condition recursively. A binary node must use connective 1; when exactly one
		/// side fails, that side is moved to level 1 and the node still passes. Example: a
		/// connective-1 node over a kind-1 leaf and a kind-3 leaf (not "PREDICT TRUE") adds the
		/// right leaf to level 1 and returns true.
		/// </summary>
		private bool IsPushable(Expression expression) {
			if (expression is BinaryExpression) {
				BinaryExpression binary = ((BinaryExpression)expression);
				if ((Connective)1 != binary.a()) {
					return false;
				}

				var leftPushable = true;
				var rightPushable = true;
				ExpressionBase left = binary.v();
				if (left is Expression) {
					leftPushable = IsPushable((Expression)left);
				}

				ExpressionBase right = binary.t();
				if (right is Expression) {
					rightPushable = IsPushable((Expression)right);
				}

				// When both sides fail, nothing is moved and the caller receives false. Sides that
				// are not an Expression count as passing.
				if (leftPushable == false && rightPushable == false) {
					return false;
				}

				if (!leftPushable) {
					AddItem(left, (ExecutionLevel)1);
					UpdateDecision((CacheDecision)2);
				} else if (!rightPushable) {
					AddItem(right, (ExecutionLevel)1);
					UpdateDecision((CacheDecision)2);
				}
			} else {
				if (expression is LeafExpression) {
					LeafExpression leaf = ((LeafExpression)expression);
					// A leaf passes only with atom kind 1 or 10, or with text "PREDICT TRUE"; any
					// other expression type passes.
					if ((AtomKind)1 != leaf.g() && (AtomKind)10 != leaf.g() && (!"PREDICT TRUE".Equals(leaf.u()))) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Kind 1 always wins, kind 2 cannot replace 1, and kind 0 replaces neither 1 nor 2. Any
		/// other value overwrites the decision unconditionally.
		/// </summary>
		private void UpdateDecision(CacheDecision value) {
			if (value == (CacheDecision)2) {
				if (decision == (CacheDecision)1) {
					return;
				}
			} else if (value == (CacheDecision)0) {
				if (decision == (CacheDecision)1 || decision == (CacheDecision)2) {
					return;
				}
			}

			decision = value;
		}

		/// <summary>
		/// Creates the level's list on first use before adding, so a null item still registers the
		/// level with an empty list.
		/// </summary>
		private void AddItem(object item, ExecutionLevel level) {
			TypedList<object> list;
			if (Groups.ContainsKey(level) == false) {
				list = new TypedList<object>();
				Groups.Swap(level, list);
			} else {
				list = Groups.GetItem(level);
			}

			if (item != null) {
				list.Add(item);
			}
		}
	}
}

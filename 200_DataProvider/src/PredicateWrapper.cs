/*
 * Makes each operand of a logical connective or of a NOT a real predicate. A bare value, such as a
 * boolean column, is wrapped as "value IS TRUE", and nested predicates are visited so the rule
 * holds at each level. Other predicate kinds go to the base visitor. Example: flag AND x > 1
 * becomes (flag IS TRUE) AND x > 1.
 */
namespace DataProvider {
	internal sealed class PredicateWrapper : TreeVisitor {
		protected internal override Predicate VisitPredicate(Predicate predicate) {
			if (predicate is BinaryPredicate) {
				BinaryPredicate binary = (BinaryPredicate)predicate;
				Expression left = binary.GetLeft();

				if (left is Predicate) {
					left = VisitPredicate((Predicate)left);
				} else {
					left = new ComparePredicate(left, ComparisonKind.IsTrue, "PREDICT TRUE", new ValueExpression(SqlValue.GetTrueValue()));
				}

				Expression right = binary.GetRight();

				if (right is Predicate) {
					right = VisitPredicate((Predicate)right);
				} else {
					right = new ComparePredicate(right, ComparisonKind.IsTrue, "PREDICT TRUE", new ValueExpression(SqlValue.GetTrueValue()));
				}

				// A new node is built only when an operand changed, so callers can detect changes
				// by reference.
				if (left != binary.GetLeft() || right != binary.GetRight()) {
					predicate = new BinaryPredicate(left, binary.GetOperator(), right);

					return predicate;
				}
			} else if (predicate is PredicateWrapper2) {
				PredicateWrapper2 wrapper = (PredicateWrapper2)predicate;
				Expression inner = wrapper.GetInner();

				// A NOT whose operand is already a predicate has that predicate visited.
				if (!(inner is Predicate)) {
					SqlValue trueValue = new SqlValue(LiteralKind.Boolean, "TRUE");

					return new PredicateWrapper2(new ComparePredicate(inner, ComparisonKind.IsTrue, "PREDICT TRUE", new ValueExpression(trueValue)));
				}

				Predicate visited = VisitPredicate((Predicate)inner);

				if (visited != inner) {
					return new PredicateWrapper2(visited);
				}
			} else {
				return base.VisitPredicate(predicate);
			}

			return predicate;
		}
	}
}

/*
 * Rewrites a parsed select query in up to three passes. First, a select whose only columns are
 * count aggregates is wrapped as plain columns over a COUNT(*) subquery. Second, a select whose
 * condition only tests that a count is above zero gets f(true) and L(null) in place of that test.
 * Third, aliased columns get their table name put in front of the alias. g runs the passes in that
 * order, each on the previous result, and the helpers classify expressions as count, aggregate or
 * zero literal.
 */
using System;
using System.Security.Principal;

using galdavo;


namespace galdavo {
class dOF {
    /// <summary>
    /// Each pass sits in its own try with an empty catch. A pass that throws, for example on a
    /// failed cast, leaves result as the previous pass returned it, and the later passes still run.
    /// </summary>
    public static brV g(brV query) {
        brV result = query;
        try {
            result = RewriteAggregateQuery(result);
        } catch(Exception) {}
        try {
            result = RewriteCountCheck(result);
        } catch(Exception) {}
        try {
            result = QualifyColumnAliases(result);
        } catch(Exception) {}
        return result;
    }


    /// <summary>
    /// Runs only when query.tJ() holds. A column is rewritten only when it is a bqT with a non-null
    /// g(). For a column aliased "total" whose table f() is "orders", the new alias is
    /// "orders.total". Other columns keep their place in the list.
    /// </summary>
    private static brV QualifyColumnAliases(brV query) {
        if(!(query.tJ())) {
            return query;
        }
        bool changed = false;
        blb select = (blb) (query);
        bTy<bTq> columns = new bTy<bTq>();
        using (bTc<bTq> items = select.tC().g()) {
            while (items.MoveNext()) {
                bTq column = items.Current;
                if(!(column is bqT && column.g() != null)) {
                    columns.Add(column);
                    continue;
                }
                changed = true;
                bqT field = (bqT) (column);
                blK table = dOu.T(query, field.Ov());
                string alias = table.f() + "." + field.g();
                columns.Add(new bqT(field.Ov(), field.u(), alias, field.Ox(), true));
            }
        }
        // When no column matched, the query is returned as it came. Otherwise the rebuilt column
        // list is set on the result of select.ti().
        if(!changed) {
            return query;
        }
        select = (blb) select.ti();
        select.lU(columns);
        return select;
    }


    /// <summary>
    /// Applies only to a blb with no Oq() entries and no aggregate anywhere in its column list,
    /// checked with T recursively.
    /// </summary>
    private static brV RewriteCountCheck(brV query) {
        if(!(query is blb)) {
            return query;
        }
        blb select = (blb) (query);
        if(select.Oq() != null && select.Oq().M() > 0) {
            return select;
        }
        using (bTc<bTq> items = select.tC().g()) {
            while (items.MoveNext()) {
                if(T((bTT) items.Current, true)) {
                    return select;
                }
            }
        }
        bTS condition = select.T();
        if(condition == null) {
            return select;
        }
        // Only a single bqJ comparison qualifies, and only as COUNT(...) > 0 or 0 < COUNT(...).
        // Any other operator, such as >= 0, or a nonzero literal leaves exists false.
        if(!(condition is bqJ)) {
            return select;
        }
        bqJ comparison = (bqJ) (condition);
        bool exists = false;
        bTT left = comparison.L();
        bTT right = comparison.X();
        if(IsCountAggregate(left) && IsZeroLiteral(right)) {
            exists = comparison.c() == bEu.GreaterThan;
        } else {
            if(IsZeroLiteral(left) && IsCountAggregate(right)) {
                exists = comparison.c() == bEu.LessThan;
            }
        }
        if(!(exists)) {
            return select;
        }
        // The returned select gets f(true) and L(null) in place of the count test.
        select = (blb) select.ti();
        select.f(true);
        select.L(null);
        return select;
    }


    /// <summary>
    /// Qualifies only when there are no Oq() or OO() entries, tD() gives a table for which iA, iS,
    /// iD and ii are all false, and every column passes IsCountAggregate. A column that cannot be
    /// cast to bTT also stops the rewrite.
    /// </summary>
    private static brV RewriteAggregateQuery(brV query) {
        if(!(query is blb)) {
            return query;
        }
        blb select = (blb) query;
        if(select.Oq() != null && select.Oq().M() > 0) {
            return select;
        }
        if(select.OO() != null && select.OO().M() > 0) {
            return select;
        }
        blK table = select.tD();
        if(table == null) {
            return select;
        }
        if(table.iA() || table.iS() || table.iD() || table.ii()) {
            return select;
        }
        using (bTc<bTq> items = select.tC().g()) {
            while (items.MoveNext()) {
                bTq column = items.Current;
                try {
                    if(!(IsCountAggregate((bTT) column))) {
                        return select;
                    }
                } catch(Exception) {
                    return select;
                }
            }
        }
        // A condition must reduce through RewriteCountCondition. If it cannot, the whole rewrite
        // is abandoned and the query is returned unchanged.
        bqJ condition = null;
        if(select.T() != null) {
            condition = RewriteCountCondition(select.T(), "inner_count");
            if(condition == null) {
                return query;
            }
        }
        // The inner select has L(null) and the single column COUNT(*) AS inner_count. The outer
        // select reads from the inner one under the derived alias, lists inner_count once per
        // original column under that column's g() alias, and takes the rewritten condition. For
        // example, COUNT(*) AS n with condition COUNT(*) > 5 becomes inner_count AS n with
        // condition inner_count > 5.
        blb inner = (blb) select.ti();
        inner.L(null);
        bTy<bTq> innerColumns = new bTy<bTq>();
        innerColumns.Add(CreateCountAll("inner_count"));
        inner.lU(innerColumns);
        blb outer = (blb) select.ti();
        outer.L(null);
        // The subquery alias is "_evdefen_normalizer_" followed by the table name, for example
        // "_evdefen_normalizer_orders".
        blK subquery = new blK((brV) inner, "_evdefen_normalizer_" + table.f());
        outer.GE(subquery);
        bTy<bTq> outerColumns = new bTy<bTq>();
        using (bTc<bTq> items = select.tC().g()) {
            while (items.MoveNext()) {
                outerColumns.Add(new bqT("inner_count", items.Current.g()));
            }
        }
        outer.lU(outerColumns);
        outer.lJ(condition);
        return outer;
    }


    /// <summary>
    /// Builds COUNT with a single blg argument under the given alias, which is a form
    /// IsCountAggregate accepts.
    /// </summary>
    private static bqc CreateCountAll(string alias) {
        bqT star = new blg();
        bTy<bTT> arguments = new bTy<bTT>();
        arguments.Add(star);
        bqc count = new bqc("COUNT", alias, arguments);
        return count;
    }


    /// <summary>
    /// Returns null when the condition is not a bqJ, when the count side fails IsCountAggregate, or
    /// when the other side is not an integer literal. The count side is the left operand when that
    /// is a bqc, otherwise the right. The alias column takes its place, and the operator and the
    /// literal are kept, so 10 &lt;= COUNT(*) becomes 10 &lt;= inner_count.
    /// </summary>
    private static bqJ RewriteCountCondition(bTS condition, string alias) {
        if(!(condition is bqJ)) {
            return null;
        }
        bqJ comparison = (bqJ) (condition);
        bqc count;
        bTT other;
        if(comparison.L() is bqc) {
            count = (bqc) (comparison.L());
            other = comparison.X();
        } else {
            count = (bqc) (comparison.X());
            other = comparison.L();
        }
        if(!(IsCountAggregate((bTT) count))) {
            return null;
        }
        if(!(other.OF())) {
            return null;
        }
        bll literal = other.Oa();
        if(literal.M() != blh.Integer) {
            return null;
        }
        if(comparison.L() is bqc) {
            return new bqJ((bTT) new bqT(alias), comparison.c(), other);
        }
        return new bqJ(other, comparison.c(), (bTT) new bqT(alias));
    }


    /// <summary>
    /// Treats two forms as a row count: SUM whose single argument is a literal with value 1, and
    /// COUNT whose single argument is a blg or a literal other than Null. COUNT of a nested
    /// function returns false, as does every other name. Name matching ignores case.
    /// </summary>
    private static bool IsCountAggregate(bTT expression) {
        if(!(expression is bqc)) {
            return false;
        }
        bqc function = (bqc) (expression);
        string name = function.u().ToUpper();
        bTy<bTT> arguments = function.H();
        if(name.Equals("SUM") && arguments.M() == 1) {
            bTT argument = arguments.V(0);
            return argument.OF() && argument.Oa().Y(0) == 1;
        }
        if(name.Equals("COUNT") && arguments.M() == 1) {
            bTT argument = arguments.V(0);
            if(argument is bqc) {
                return false;
            }
            if(argument is blg) {
                return true;
            }
            if(!(argument.OF())) {
                return false;
            }
            bll literal = argument.Oa();
            return literal.M() != blh.Null;
        }
        return false;
    }


    /// <summary>
    /// Matches avg, count, max, min, sum and array_agg in any case. With recursive set, a
    /// non-aggregate function is searched through its arguments at any depth, so ROUND(SUM(x))
    /// matches while ROUND(x) does not.
    /// </summary>
    public static bool T(bTT expression, bool recursive) {
        if(!(expression is bqc)) {
            return false;
        }
        bqc function = (bqc) (expression);
        string name = function.u().ToLower();
        bool aggregate = name.Equals("avg")|| name.Equals("count")|| name.Equals("max")|| name.Equals("min")|| name.Equals("sum")||
    name.Equals("array_agg");
        if(aggregate) {
            return true;
        }
        if(!(recursive)) {
            return false;
        }
        using (bTc<bTT> items = function.H().g()) {
            while (items.MoveNext()) {
                if(T(items.Current, true)) {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// True only for a literal of Integer kind whose value is 0.
    /// </summary>
    private static bool IsZeroLiteral(bTT expression) {
        if(!(expression.OF())) {
            return false;
        }
        bll literal = expression.Oa();
        if(literal.M() != blh.Integer) {
            return false;
        }
        return literal.Y(0) == 0;
    }
}
}

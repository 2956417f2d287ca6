/*
 * Base for expression nodes that hands evaluator creation to the subclass BuildEvaluator. It
 * reports fixed metadata: no alias, int.MaxValue as both upper and lower bound, and a one-element
 * child array holding the node itself.
 */
using QueryRewriting;
namespace QueryRewriting {
abstract class ExpressionBase2 : spi, IFieldValue {
protected abstract IDataValue BuildEvaluator(IRowList2 rows);
protected ExpressionBase2(string name, IFieldSet parent) : base(name, parent) {
}
protected override IDataValue CreateEvaluator(IRowList2 rows) {
IDataValue result = BuildEvaluator(rows);
return result;
}
public override string GetAlias() {
string alias = null;
return alias;
}
public override int GetUpperBound() {
int bound = int.MaxValue;
return bound;
}
public override int GetLowerBound() {
int bound = int.MaxValue;
return bound;
}
public override IFieldSet[] GetChildren() {
IFieldSet[] children;
children = new IFieldSet[]{this};
return children;
}
}
}

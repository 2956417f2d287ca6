/*
 * Tests two expressions for equality and combines them into one.
 */
namespace AccessDataProvider {
    internal interface IPairComparer {
        bool AreEqual(IExpression left, IExpression right);
        IExpression Combine(IExpression left, IExpression right);
    }
}

/*
 * Tests two formula trees for equality.
 */
namespace AccessDataProvider {
    internal interface IPairEquality {
        bool AreEqual(IFormulaTree left, IFormulaTree right);
    }
}

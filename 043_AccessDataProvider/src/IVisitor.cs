/*
 * Visits formula trees, statements, value rows and symbols through separate methods.
 */
namespace AccessDataProvider {
    internal interface IVisitor {
        void VisitTree(IFormulaTree tree);
        void VisitExpression(IStatement statement);
        void VisitTerm(IValueRow row);
        void VisitSymbol(ISymbol symbol);
    }
}

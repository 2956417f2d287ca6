/*
 * Contract returning a bool from comparing two TableRef values.
 */
namespace Ado.Email {
    internal interface IEqualityChecker {
        bool AreEqual(TableRef left, TableRef right);
    }
}

/*
 * Compares two objects for equality under a chosen EqualityMode.
 */
namespace AccessDataProvider {
    internal interface IEqualityChecker {
        bool AreEqual(object left, object right, EqualityMode mode);
    }
}

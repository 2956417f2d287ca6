/*
 * Holds the attributes of a nested ReturnType element, which y copies into the enclosing function
 * import.
 */
namespace cx160C {
    internal sealed class ReturnTypeInfo {
        public string Type = "";

        public string EntitySet = "";

        public string EntitySetPath = "";
    }
}

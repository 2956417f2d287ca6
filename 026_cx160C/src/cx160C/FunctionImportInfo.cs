/*
 * Holds a function import. A nested ReturnType element can overwrite ReturnType, EntitySet and
 * EntitySetPath, and Parameters holds FunctionParameterInfo entries.
 */
namespace cx160C {
    internal sealed class FunctionImportInfo {
        public string Name = "";

        public string HttpMethod = "";

        public string ReturnType = "";

        public string EntitySet = "";

        public string EntitySetPath = "";

        public bool IsSideEffecting = true;

        public bool IsBindable = false;

        public bool IsComposable = false;

        public Qjo Parameters = new Qjo();
    }
}

/*
 * Holds a complex type read from the schema; EnumTypeInfo derives from it, so both share one list
 * and one index.
 */
namespace cx160C {
    internal class ComplexTypeInfo {
        public string Name = "";

        public string Namespace = "";

        public string BaseType = "";

        public Qjo Properties = new Qjo();
    }
}

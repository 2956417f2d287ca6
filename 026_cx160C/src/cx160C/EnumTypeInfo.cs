/*
 * Holds an enum type, kept among complex types; Members pairs member names with values, and
 * IsFlags is false unless given.
 */
namespace cx160C {
    internal sealed class EnumTypeInfo : ComplexTypeInfo {
        public string UnderlyingType = "Edm.Int32";

        public bool IsFlags = false;

        public Qja Members = new Qja();
    }
}

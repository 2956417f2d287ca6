/*
 * Serves two uses: association constraints use the role and property lists, and navigation
 * property constraints use Property and ReferencedProperty.
 */
namespace cx160C {
    internal sealed class ReferentialConstraintInfo {
        public string PrincipalRole = "";

        public Qjj<string> PrincipalProperties = new Qjj<string>();

        public string DependentRole = "";

        public Qjj<string> DependentProperties = new Qjj<string>();

        public string Property = "";

        public string ReferencedProperty = "";
    }
}

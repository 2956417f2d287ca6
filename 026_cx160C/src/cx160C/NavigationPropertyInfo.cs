/*
 * Holds a navigation property. ToRole, FromRole and Relationship are filled when Q is below 4;
 * Type, Nullable, Partner, ContainsTarget and constraints are filled otherwise.
 */
namespace cx160C {
    internal sealed class NavigationPropertyInfo {
        public string Name = "";

        public string Type = "";

        public string ToRole = "";

        public string FromRole = "";

        public string Relationship = "";

        public string Nullable = "";

        public string Partner = "";

        public bool ContainsTarget = false;

        public Qjj<ReferentialConstraintInfo> ReferentialConstraints = new Qjj<ReferentialConstraintInfo>();
    }
}

/*
 * Holds one end of an association; Qgg matches its Role against a navigation property's ToRole.
 */
namespace cx160C {
    internal sealed class AssociationEndInfo {
        public string Type = "";

        public string Multiplicity = "";

        public string Role = "";
    }
}

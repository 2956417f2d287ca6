/*
 * Holds a named association with its ends and one referential constraint, as read from an
 * Association element.
 */
namespace cx160C {
    internal sealed class AssociationInfo {
        public string Name = "";

        public Qjo Ends = new Qjo(2);

        public ReferentialConstraintInfo Constraint = new ReferentialConstraintInfo();
    }
}

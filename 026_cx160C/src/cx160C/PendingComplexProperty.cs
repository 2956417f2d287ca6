/*
 * Records an entity property whose type was not yet declared, by owner and property positions and
 * type name.
 */
namespace cx160C {
    internal sealed class PendingComplexProperty {
        public int EntityTypeIndex = 0;

        public int PropertyIndex = 0;

        public string TypeName = "";
    }
}

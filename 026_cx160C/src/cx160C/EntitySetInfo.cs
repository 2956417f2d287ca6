/*
 * Holds an entity set, or a singleton when IsSingleton is set, with navigation bindings stored
 * from Path to Target.
 */
namespace cx160C {
    internal sealed class EntitySetInfo {
        public string EntityType = "";

        public string Name = "";

        public bool IsSingleton = false;

        public Qja NavigationBindings = new Qja();
    }
}

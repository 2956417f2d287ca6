/*
 * Holds an entity type: its base type, namespace-qualified key names, properties including
 * flattened complex members, and navigation properties.
 */
namespace cx160C {
    internal sealed class EntityTypeInfo {
        public string Name = "";

        public string Namespace = "";

        public string BaseType = "";

        public Qjo Keys = new Qjo();

        public Qjo Properties = new Qjo();

        public Qjj<NavigationPropertyInfo> NavigationProperties = new Qjj<NavigationPropertyInfo>();
    }
}

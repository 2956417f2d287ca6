/*
 * Gathers the state for one feed: its location and item list, string-keyed maps of entity,
 * association, container and link-set descriptors, lists of function imports and bindings, and a
 * namespace and alias that start empty, with a loaded flag that starts false.
 */
namespace DataProviderCore {
	internal class FeedContext
	{
		public string Location;
		public ItemList2<AnnotationInfo> Items;
		public ContextVariableMap<string, EntityDescriptor> Entities = new ContextVariableMap<string, EntityDescriptor>();
		public ContextVariableMap<string, AssociationDescriptor> Associations = new ContextVariableMap<string, AssociationDescriptor>();
		public ContextVariableMap<string, ComplexTypeInfo> Containers = new ContextVariableMap<string, ComplexTypeInfo>();
		public ItemList2<FunctionImportInfo> Sets = new ItemList2<FunctionImportInfo>();
		public ContextVariableMap<string, AssociationInfo> LinkSets = new ContextVariableMap<string, AssociationInfo>();
		public ItemList2<AssociationDescriptor> Bindings = new ItemList2<AssociationDescriptor>();
		public string Namespace = "";
		public string Alias = "";
		public bool IsLoaded = false;
		public FeedContext()
		{
		}
	}
}

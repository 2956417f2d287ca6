/*
 * Carries the current entity, property and path, starting null and empty.
 */
namespace DataProviderCore {
	internal sealed  class ReaderContext
	{
		public EntityDescriptor Entity = null;
		public PropertyInfo Property = null;
		public string Path = "";
		public ReaderContext()
		{
		}
	}
}

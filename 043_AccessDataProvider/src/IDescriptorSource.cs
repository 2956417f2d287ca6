/*
 * Tests support for a provider host and returns the current or the default schema descriptor.
 */
namespace AccessDataProvider {
    internal interface IDescriptorSource {
        bool Supports(IProviderHost host);
        SchemaDescriptor GetDescriptor();
        SchemaDescriptor GetDefaultDescriptor();
    }
}

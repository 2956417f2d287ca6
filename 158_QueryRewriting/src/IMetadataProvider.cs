/*
 * Returns a string-keyed LookupTable of MetadataEntry values.
 */
namespace QueryRewriting {
	internal interface IMetadataProvider
	{
		LookupTable<string, MetadataEntry> GetEntries();
	}
}

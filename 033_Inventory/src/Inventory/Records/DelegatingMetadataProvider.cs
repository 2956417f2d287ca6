/*
 * Forwards table-name and column-definition requests to a privately held MetadataProvider and
 * returns its results unchanged, so this class meets the base contract through another provider.
 */
namespace Inventory.Records
{	
	internal class DelegatingMetadataProvider : MetadataProviderBase
	{
		MetadataProvider provider = new MetadataProvider();

		public override NameCollection<string> GetTableNames()
		{
			NameCollection<string> tableNames = provider.GetTableNames();
			return tableNames;
		}
		
		public override string GetColumnDefinition(string table, RequestOptions options)
		{
			string definition = provider.GetColumnDefinition(table, options);
			return definition;
		}
	}
}

/*
 * Holds four command settings: a location, a catalog kind, column info and a list of ignored type
 * names. Each is a public field that a matching getter returns and a matching setter overwrites
 * directly, with no checks or copying.
 */
namespace DataProviderSettings
{
	internal class CommandOptions : IDeclaration
	{
		public string Location = "";

		public ConnectionParser.CatalogKind CatalogType = ConnectionParser.CatalogKind.Default;

		public ColumnInfo Columns = null;

		/// <summary>
		/// Starts as null, like Columns, so GetIgnoredTypes and GetColumns return null until their
		/// setters run; Location starts empty and CatalogType starts at CatalogKind.Default.
		/// </summary>
		public RowList<string> IgnoredTypes = null;

		// Method GetLocation
		public string GetLocation()
		{
			string result = Location;
			return result;
		}

		// Method GetCatalogType
		public ConnectionParser.CatalogKind GetCatalogType()
		{
			ConnectionParser.CatalogKind result = CatalogType;
			return result;
		}

		// Method GetColumns
		public ColumnInfo GetColumns()
		{
			ColumnInfo result = Columns;
			return result;
		}

		// Method GetIgnoredTypes
		public RowList<string> GetIgnoredTypes()
		{
			RowList<string> result = IgnoredTypes;
			return result;
		}

		// Method SetLocation
		public void SetLocation(string location)
		{
			Location = location;
		}

		// Method SetCatalogType
		public void SetCatalogType(ConnectionParser.CatalogKind catalogType)
		{
			CatalogType = catalogType;
		}

		// Method SetColumns
		public void SetColumns(ColumnInfo columns)
		{
			Columns = columns;
		}

		// Method SetIgnoredTypes
		public void SetIgnoredTypes(RowList<string> ignoredTypes)
		{
			IgnoredTypes = ignoredTypes;
		}
	}
}

/*
 * Provides metadata collection names as public static readonly strings, each identical to its
 * field name, so callers can refer to collections without literal strings.
 */
namespace QueryEngine {
	internal class MetaDataCollectionNames {
		/// <summary>
		/// The name of schema with information about the version.
		/// </summary>
		public static readonly string DataSourceInformation = "DataSourceInformation";
		/// <summary>
		/// These are readonly static fields rather than constants, so referencing assemblies read
		/// the values at run time instead of copying them when compiled.
		/// </summary>
		public static readonly string MetaDataCollections = "MetaDataCollections";
		public static readonly string Databases = "Databases";
		public static readonly string DataTypes = "DataTypes";
		public static readonly string ReservedWords = "ReservedWords";
		public static readonly string Restrictions = "Restrictions";
		public static readonly string ConnectionProperties = "ConnectionProperties";
		public static readonly string Tables = "Tables";
		public static readonly string Columns = "Columns";
		public static readonly string Views = "Views";
		public static readonly string ViewColumns = "ViewColumns";
		public static readonly string Procedures = "Procedures";
		public static readonly string ProcedureParameters = "ProcedureParameters";
		public static readonly string Indexes = "Indexes";
		public static readonly string IndexColumns = "IndexColumns";
		public static readonly string ForeignKeys = "ForeignKeys";
		public static readonly string Users = "Users";

		/// <summary>
		/// Instances can be created, but every member is static.
		/// </summary>
		public MetaDataCollectionNames()
		{
		}
	}
}

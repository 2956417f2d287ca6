using System;
using System.Data;
using System.Data.Common;

namespace TwitterConnector {
	internal abstract class ParameterCollectionBase : DbParameterCollection {
		protected ParameterCollectionBase() {
		}
	}

	/// <summary>
	/// Base for this provider's parameters; value and type live in internal fields rather than the
	/// DbParameter properties.
	/// </summary>
	internal abstract class ParameterBase : DbParameter
	{
		internal DbType ParameterType;
		internal object value;
		internal bool IsCustomized;

		public ParameterBase() : base() {
			this.IsCustomized = false;
		}

		/// <summary>
		/// Resets only the type; name, source column, direction and value are kept.
		/// </summary>
		public override void ResetDbType() {
			this.ParameterType = DbType.Object;
		}
	}

	internal abstract class ProviderFactoryBase : DbProviderFactory {
		protected ProviderFactoryBase() {
		}
	}

	internal class MetaDataCollectionNames {
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string DataSourceInformation = "DataSourceInformation";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string DataTypes = "DataTypes";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string MetaDataCollections = "MetaDataCollections";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string ReservedWords = "ReservedWords";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Restrictions = "Restrictions";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string ConnectionProperties = "ConnectionProperties";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Tables = "Tables";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Columns = "Columns";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Views = "Views";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string ViewColumns = "ViewColumns";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Procedures = "Procedures";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string ProcedureParameters = "ProcedureParameters";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string Indexes = "Indexes";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string IndexColumns = "IndexColumns";
		/// <summary>
		/// GetSchema collection metadata collection Name.
		/// </summary>
		public static readonly string ForeignKeys = "ForeignKeys";
	}

	/// <summary>
	/// Key names used in data-source information metadata; each value equals its field name, so a
	/// lookup by either form finds the same entry.
	/// </summary>
	internal sealed class SqlProviderKeywords {
		internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";
		internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
		internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";
		internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";
		internal static readonly string ParameterPrefix = "ParameterPrefix";
		internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";
		internal static readonly string SupportsVerifySQL = "SupportsVerifySQL";
		internal static readonly string ColumnAliasSupported = "ColumnAliasSupported";
		internal static readonly string TableAliasSupported = "TableAliasSupported";
		internal static readonly string TableSupported = "TableSupported";
		internal static readonly string UserSupported = "UserSupported";
		internal static readonly string SchemaSupported = "SchemaSupported";
		internal static readonly string CatalogSupported = "CatalogSupported";
		internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";
		internal static readonly string GroupByBehavior = "GroupByBehavior";
		internal static readonly string Dialect = "Dialect";
		internal static readonly string ParameterNamePattern = "ParameterNamePattern";
		internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";
		internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";
		internal static readonly string DataSourceProductName = "DataSourceProductName";
		internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";
		internal static readonly string NumberOfIdentifierParts = "NumberOfIdentifierParts";
	}

	/// <summary>
	/// Holds no members.
	/// </summary>
	internal class ConnectionHelper {
	}
}

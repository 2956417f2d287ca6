/*
 * Defines seventeen public static read-only strings, each equal to its own field name, that
 * callers can reference instead of repeating the literals.
 */
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace galveRel
{
	/// <summary>
	/// No constructor is declared, so the compiler supplies a public parameterless one, but an
	/// instance adds nothing because every member is static.
	/// </summary>
	internal class SchemaCollectionNames
	{
		/// <summary>
		/// Being static readonly rather than const, each value is read at run time from this class.
		/// </summary>
		public static readonly string DataSourceInformation = "DataSourceInformation";
		public static readonly string Databases = "Databases";
		public static readonly string DataTypes = "DataTypes";
		public static readonly string MetaDataCollections = "MetaDataCollections";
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
	}
}

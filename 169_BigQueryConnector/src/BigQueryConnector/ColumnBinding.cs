/*
 * Value object that ColumnScope indexes under sourceName and alias, and that ResultSchemaBuilder
 * resolves select items to and may give a generated name. WithAlias and CloneFor return new
 * instances instead of modifying this one.
 */
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rq;
using z;

namespace BigQueryConnector
{
	/// <summary>
	/// Links a result column to its source table, its name there, an optional alias and column
	/// metadata. Only evdefenName can change after construction.
	/// </summary>
	internal class ColumnBinding
	{
		public readonly DatasetReference source;

		public readonly string sourceName;

		public readonly string alias;

		public readonly ColumnRecord columnInfo;

		public string evdefenName;

		internal ColumnBinding(DatasetReference table, string name, string columnAlias, ColumnRecord info)
		{
			this.source = table;
			this.sourceName = name;
			this.alias = columnAlias;
			this.columnInfo = info;
		}

		/// <summary>
		/// The copy keeps source, sourceName and column metadata, but its evdefenName starts out
		/// null.
		/// </summary>
		public ColumnBinding WithAlias(string newAlias)
		{
			ColumnBinding result = new ColumnBinding(this.source, this.sourceName, newAlias, this.columnInfo);
			return result;
		}

		/// <summary>
		/// Combines evdefenName with alias through StringUtils.BP, passing the generated name
		/// first.
		/// </summary>
		public string ResolveAlias()
		{
			string result = StringUtils.BP(this.evdefenName, this.alias);
			return result;
		}

		/// <summary>
		/// Moves the binding onto table. The alias, combined with sourceName by StringUtils.BP,
		/// becomes the new column name and the alias is dropped. The column record is rebuilt with
		/// table's identifiers and the other metadata copied; a null columnInfo stays null, and
		/// evdefenName carries over.
		/// </summary>
		public ColumnBinding CloneFor(DatasetReference table)
		{
			string text = StringUtils.BP(this.alias, this.sourceName);
			ColumnRecord record = null;
			bool flag = this.columnInfo != null;
			if (flag)
			{
				record = new ColumnRecord(this.columnInfo.k(), table.G(), table.D(), table.v(), table.y(), text, text, this.columnInfo.U(), this.columnInfo.L(), this.columnInfo.N(), this.columnInfo.J(), this.columnInfo.O(), this.columnInfo.p(), this.columnInfo.wM(), this.columnInfo.ww(), this.columnInfo.wY(), this.columnInfo.wk(), this.columnInfo.wx(), this.columnInfo.wG(), this.columnInfo.wc(), null);
			}
			ColumnBinding binding = new ColumnBinding(table, text, null, record);
			binding.evdefenName = this.evdefenName;
			ColumnBinding result = binding;
			return result;
		}
	}
}

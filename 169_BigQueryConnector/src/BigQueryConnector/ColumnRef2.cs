/*
 * Wraps one table reference registered in a TableScope. ResultSchemaBuilder fills its alias from
 * the other:originalName value and sets evdefenAlias for names that fail the identifier check.
 * GetOutputName combines evdefenAlias with column.y(), and uses the latter only when column.GK()
 * holds.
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
using rp;
using rq;
using z;

namespace BigQueryConnector
{
	internal class ColumnRef2
	{
		public readonly DatasetReference column;

		public string evdefenAlias;

		private string alias;

		internal ColumnRef2(DatasetReference table)
		{
			this.column = table;
			this.alias = null;
		}

		public void SetAlias(string value)
		{
			this.alias = value;
		}

		public string GetAlias()
		{
			string result = this.alias;
			return result;
		}

		public string GetOutputName()
		{
			string text = this.column.GK() ? this.column.y() : null;
			string result = StringUtils.BP(this.evdefenAlias, text);
			return result;
		}
	}
}

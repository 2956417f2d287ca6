/*
 * Describes a table reference by catalog, schema, table, alias and owner, with an attribute map
 * whose keys are upper-cased on entry. It offers getters, a copy of the map, a case-insensitive
 * attribute lookup and the list of the map's items.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal sealed class TableReference
	{
		public readonly string Catalog;

		public readonly string Schema;

		public readonly string Table;

		public readonly string Alias;

		public readonly string Owner;

		public readonly ColumnOptions Attributes;

		internal static char[] Separators;

		public TableReference(string catalog, string schema, string table, string alias, string owner, ColumnOptions attributes)
		{
			this.Catalog = catalog;
			this.Schema = schema;
			this.Table = table;
			this.Alias = alias;
			this.Owner = owner;
			// A fresh map filled key by key, so entries added to the caller's map afterwards are
			// not seen here. A null argument leaves it empty.
			this.Attributes = new ColumnOptions();
			bool flag = attributes != null;
			if (flag)
			{
				for (ConnectionStringEntries i = attributes.y(); i.cS(); )
				{
					string key = (string)i.cY();
					this.Attributes.r(key.ToUpper(), attributes.a(key));
				}
			}
		}

		public string GetCatalog()
		{
			string text = this.Catalog;
			return text;
		}

		public string GetSchema()
		{
			string text = this.Schema;
			return text;
		}

		public string GetTable()
		{
			string text = this.Table;
			return text;
		}

		public string GetAlias()
		{
			string text = this.Alias;
			return text;
		}

		public string GetOwner()
		{
			string text = this.Owner;
			return text;
		}

		public ColumnOptions CopyAttributes()
		{
			ColumnOptions copy = new ColumnOptions();
			for (ConnectionStringEntries i = this.Attributes.y(); i.cS(); )
			{
				string key = (string)i.cY();
				copy.r(key.ToUpper(), this.Attributes.a(key));
			}
			return copy;
		}

		/// <summary>
		/// Upper-cases the name before the lookup. A null name or a missing key gives null, and a
		/// stored value that is not a string makes the cast throw InvalidCastException.
		/// </summary>
		public string GetAttribute(string name)
		{
			string result;
			bool flag = this.Attributes != null && name != null;
			if (flag)
			{
				string text = name.ToUpper();
				bool flag2 = this.Attributes.ContainsKey(text);
				if (flag2)
				{
					result = (string)this.Attributes.a(text);
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Returns the items that cY() yields, which are the keys the other loops read, through
		/// M(typeof(string)). With no entries the list stays empty.
		/// </summary>
		public string[] GetAttributeValues()
		{
			ResultList<string> list = new ResultList<string>();
			bool flag = this.Attributes != null;
			if (flag)
			{
				for (ConnectionStringEntries i = this.Attributes.y(); i.cS(); )
				{
					list.Add((string)i.cY());
				}
			}
			return list.M(typeof(string));
		}
	}
}

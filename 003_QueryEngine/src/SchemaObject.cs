/*
 * Describes a column reference by catalog, schema, table, column, alias, collation and case
 * sensitivity, plus an attribute map whose keys are stored in upper case. Clone rebuilds the
 * object through the constructor. Equals treats two objects as equal when catalog, schema and
 * table match under SameName, and it ignores the other fields and the attributes.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal sealed class SchemaObject
	{
		public readonly string Catalog;

		public readonly string Schema;

		public readonly string Table;

		public readonly string Column;

		public readonly string Alias;

		public readonly string Collation;

		public readonly bool CaseSensitive;

		public readonly ColumnOptions Attributes;

		public SchemaObject(string catalog, string schema, string table, string column, string alias, string collation, bool caseSensitive, ColumnOptions attributes)
		{
			this.Catalog = catalog;
			this.Schema = schema;
			this.Table = table;
			this.Column = column;
			this.Alias = alias;
			this.Collation = collation;
			this.CaseSensitive = caseSensitive;
			// Copies the given entries into a new map, upper-casing each key. A null argument
			// leaves the map empty.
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

		public string GetColumn()
		{
			string text = this.Column;
			return text;
		}

		public string GetAlias()
		{
			string text = this.Alias;
			return text;
		}

		public string GetCollation()
		{
			string text = this.Collation;
			return text;
		}

		public bool IsCaseSensitive()
		{
			bool result = this.CaseSensitive;
			return result;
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
		/// Looks up the upper-cased name, so "Owner" and "OWNER" find the same entry. A null name
		/// or a missing key gives null, and a stored value that is not a string makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public string FindAttribute(string name)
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
		/// Collects the items that cY() yields, the ones the other loops use as keys, and returns
		/// the string array that M(typeof(string)) gives.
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

		/// <summary>
		/// Passes this object's own map, so the clone gets a fresh map, filled by the constructor,
		/// with the same keys.
		/// </summary>
		public SchemaObject Clone()
		{
			return new SchemaObject(this.Catalog, this.Schema, this.Table, this.Column, this.Alias, this.Collation, this.CaseSensitive, this.Attributes);
		}

		/// <summary>
		/// A null or a non-SchemaObject argument gives false. Two objects that differ only in
		/// column or alias are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			SchemaObject other = obj as SchemaObject;
			return other != null && (this.SameName(this.GetCatalog(), other.GetCatalog()) && this.SameName(this.GetSchema(), other.GetSchema())) && this.SameName(this.GetTable(), other.GetTable());
		}

		/// <summary>
		/// Both null gives true, and a null left with a non-null right gives false. A non-null left
		/// defers to StringUtil2.n(left, right), even when right is null.
		/// </summary>
		private bool SameName(string left, string right)
		{
			return (left != null || right == null) && (left == null || StringUtil2.n(left, right));
		}
	}
}

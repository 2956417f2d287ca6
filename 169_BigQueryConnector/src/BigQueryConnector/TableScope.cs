/*
 * Nested table lookup scope used by ResultSchemaBuilder. Each scope indexes ColumnRef2 entries by
 * the lower-cased v() and y() names of their table reference, maps lower-cased original-name
 * aliases to those keys, and holds the TableSchema objects registered for its tables. Lookups walk
 * from this scope through parent until one matches, so inner names hide outer ones. schemas is not
 * readonly, because ResultSchemaBuilder can point one scope at another scope's map.
 */
using System;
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
	internal class TableScope
	{
		public readonly TableScope parent;

		/// <summary>
		/// Keys are lower case, one entry can appear under two keys, and entries under a key keep
		/// insertion order.
		/// </summary>
		public readonly NameMap<string, ConditionBatch<ColumnRef2>> columnsByName;

		/// <summary>
		/// Maps a lower-cased alias to a columnsByName key, so alias lookups end in the same lists
		/// as name lookups.
		/// </summary>
		public readonly NameMap<string, string> aliases;

		protected internal NameMap<string, TableSchema> schemas;

		internal TableScope(TableScope parentScope)
		{
			this.parent = parentScope;
			this.columnsByName = new NameMap<string, ConditionBatch<ColumnRef2>>();
			this.aliases = new NameMap<string, string>();
			this.schemas = new NameMap<string, TableSchema>();
		}

		/// <summary>
		/// A reference with empty v() and y() is not indexed. An alias is recorded only together
		/// with a non-empty name, once for v() and once for y().
		/// </summary>
		public void IndexColumn(ColumnRef2 column)
		{
			bool flag = !StringUtils.bJ(column.column.v());
			if (flag)
			{
				this.AddToIndex(column.column.v().ToLower(), column);
				flag = !StringUtils.bJ(column.GetAlias());
				if (flag)
				{
					this.aliases.X(column.GetAlias().ToLower(), column.column.v().ToLower());
				}
			}
			flag = !StringUtils.bJ(column.column.y());
			if (flag)
			{
				this.AddToIndex(column.column.y().ToLower(), column);
				flag = !StringUtils.bJ(column.GetAlias());
				if (flag)
				{
					this.aliases.X(column.GetAlias().ToLower(), column.column.y().ToLower());
				}
			}
		}

		private void AddToIndex(string key, ColumnRef2 column)
		{
			bool flag = !this.columnsByName.ContainsKey(key);
			if (flag)
			{
				this.columnsByName.X(key, new ConditionBatch<ColumnRef2>());
			}
			this.columnsByName.X(key).Add(column);
		}

		/// <summary>
		/// Unqualified lookup with alias matching off: in the nearest scope that has the name, the
		/// first entry under it wins.
		/// </summary>
		public ColumnRef2 FindColumnByName(CommandSource source, string name)
		{
			ColumnRef2 result = this.LookupByName(source, name, false);
			return result;
		}

		public ColumnRef2 FindColumnByRef(CommandSource source, DatasetReference table)
		{
			ColumnRef2 result = this.ResolveColumn(source, table, false);
			return result;
		}

		public ColumnRef2 LookupByName(CommandSource source, string name, bool byAlias)
		{
			string text = name.ToLower();
			TableScope scope = this;
			ColumnRef2 result;
			while (scope != null)
			{
				ColumnRef2 found = scope.FindInScope(source, null, text, byAlias);
				bool flag = found != null;
				if (flag)
				{
					result = found;
					return result;
				}
				scope = scope.parent;
			}
			result = null;
			return result;
		}

		/// <summary>
		/// The lookup key is y() when GK() holds and v() otherwise; a reference with GK() and y()
		/// "T1" is searched as "t1".
		/// </summary>
		public ColumnRef2 ResolveColumn(CommandSource source, DatasetReference table, bool byAlias)
		{
			string text = table.GK() ? table.y() : table.v();
			string text2 = text.ToLower();
			TableScope scope = this;
			ColumnRef2 result;
			while (scope != null)
			{
				ColumnRef2 found = scope.FindInScope(source, table, text2, byAlias);
				bool flag = found != null;
				if (flag)
				{
					result = found;
					return result;
				}
				scope = scope.parent;
			}
			result = null;
			return result;
		}

		private ColumnRef2 FindInScope(CommandSource source, DatasetReference table, string name, bool byAlias)
		{
			bool flag = byAlias;
			ColumnRef2 result;
			if (flag)
			{
				flag = !this.aliases.ContainsKey(name);
				if (flag)
				{
					result = null;
					return result;
				}
			}
			else
			{
				flag = !this.columnsByName.ContainsKey(name);
				if (flag)
				{
					result = null;
					return result;
				}
			}
			flag = (table == null);
			if (flag)
			{
				// Without a table, the first entry under the key is returned even when several
				// tables share the name.
				result = (byAlias ? this.columnsByName.X(this.aliases.X(name)).dC(0) : this.columnsByName.X(name).dC(0));
			}
			else
			{
				// With a table, the qualifier is resolved through source.nS on its y() value, and
				// only an entry holding that exact reference object matches. A scope with
				// candidates but no such entry returns null, and the caller then tries the parent.
				table = source.nS(table.y());
				ConditionBatch<ColumnRef2> candidates = byAlias ? this.columnsByName.X(this.aliases.X(name)) : this.columnsByName.X(name);
				SetCursor<ColumnRef2> cursor = candidates.N();
				try
				{
					while (cursor.MoveNext())
					{
						ColumnRef2 current = cursor.Current;
						flag = (current.column == table);
						if (flag)
						{
							result = current;
							return result;
						}
					}
				}
				finally
				{
					flag = (cursor != null);
					if (flag)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the live map, so changes made through it are seen by this scope and by any scope
		/// sharing the map.
		/// </summary>
		public NameMap<string, TableSchema> GetSchemas()
		{
			NameMap<string, TableSchema> result = this.schemas;
			return result;
		}
	}
}

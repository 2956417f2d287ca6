/*
 * Nested column lookup scope. Each scope indexes ColumnBinding objects by lower-cased source name
 * and alias, keeps a separate ordered list of columns, and points to a parent that FindColumn
 * searches when this scope has no match. IndexColumn and AddColumn are filled separately, so a
 * binding can be found without being listed, and the list can hold null entries that
 * ResultSchemaBuilder adds for unresolved select items.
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
	internal class ColumnScope
	{
		public readonly ColumnScope parent;

		/// <summary>
		/// Keys are lower case; several bindings may share a key and are kept in insertion order.
		/// </summary>
		public readonly NameMap<string, ConditionBatch<ColumnBinding>> indexByName;

		private ConditionBatch<ColumnBinding> columns;

		internal ColumnScope(ColumnScope parentScope)
		{
			this.parent = parentScope;
			this.indexByName = new NameMap<string, ConditionBatch<ColumnBinding>>();
			this.columns = new ConditionBatch<ColumnBinding>();
		}

		/// <summary>
		/// A binding with both a source name and an alias is indexed under both keys; one with
		/// neither is not indexed at all.
		/// </summary>
		public void IndexColumn(ColumnBinding column)
		{
			bool flag = !StringUtils.bJ(column.sourceName);
			if (flag)
			{
				this.AddToIndex(column.sourceName.ToLower(), column);
			}
			flag = !StringUtils.bJ(column.alias);
			if (flag)
			{
				this.AddToIndex(column.alias.ToLower(), column);
			}
		}

		private void AddToIndex(string key, ColumnBinding column)
		{
			bool flag = !this.indexByName.ContainsKey(key);
			if (flag)
			{
				this.indexByName.X(key, new ConditionBatch<ColumnBinding>());
			}
			this.indexByName.X(key).Add(column);
		}

		public void AddColumn(ColumnBinding column)
		{
			this.columns.Add(column);
		}

		public ConditionBatch<ColumnBinding> GetColumns()
		{
			ConditionBatch<ColumnBinding> result = this.columns;
			return result;
		}

		/// <summary>
		/// A table-qualified reference turns off alias matching. The search stops at the first
		/// scope with a hit, so an inner binding hides an outer one of the same name.
		/// </summary>
		public ColumnBinding FindColumn(CommandSource source, ColumnExpr expression, bool byAlias)
		{
			string text = expression.p().ToLower();
			DatasetReference table = expression.ig();
			bool flag = table != null;
			if (flag)
			{
				byAlias = false;
			}
			ColumnScope scope = this;
			ColumnBinding result;
			while (scope != null)
			{
				ColumnBinding found = scope.FindInScope(source, table, text, byAlias);
				flag = (found != null);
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

		private ColumnBinding FindInScope(CommandSource source, DatasetReference table, string name, bool byAlias)
		{
			bool flag = !this.indexByName.ContainsKey(name);
			ColumnBinding result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (table != null);
				if (flag)
				{
					// The qualifier is resolved through source.nS on its y() value; if that
					// returns null, this scope reports no match and the search moves on to the
					// parent.
					table = source.nS(table.y());
					flag = (table == null);
					if (flag)
					{
						result = null;
						return result;
					}
				}
				ColumnBinding match = null;
				ConditionBatch<ColumnBinding> candidates = this.indexByName.X(name);
				SetCursor<ColumnBinding> cursor = candidates.N();
				try
				{
					while (cursor.MoveNext())
					{
						ColumnBinding current = cursor.Current;
						// An alias match returns at once, even after an earlier source-name match,
						// so aliases take priority. Among source-name matches only the first is
						// kept whose source is the resolved table (compared by reference), or any
						// source when the reference is unqualified.
						flag = (byAlias && StringUtils.BY(name, current.alias));
						if (flag)
						{
							result = current;
							return result;
						}
						flag = (match != null);
						if (!flag)
						{
							bool flag2 = table == null || table == current.source;
							flag = (flag2 && StringUtils.BY(name, current.sourceName));
							if (flag)
							{
								match = current;
							}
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
				result = match;
			}
			return result;
		}
	}
}

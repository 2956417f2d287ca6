/*
 * Holds a name, a kind and its own attribute map, whose keys are upper-cased on the way in. The
 * constructor and CopyAttributes both walk a ColumnOptions through the ConnectionStringEntries
 * that its y() returns, and they re-add each key in upper case.
 */
using System;

using QueryEngine;
namespace QueryEngine
{
	internal sealed class AttributeSet
	{
		public readonly string Name;

		public readonly string Kind;

		public readonly ColumnOptions Attributes;

		public AttributeSet(string name, string kind, ColumnOptions attributes)
		{
			this.Name = name;
			this.Kind = kind;
			this.Attributes = new ColumnOptions();
			bool flag = attributes != null;
			if (flag)
			{
				// Keys that differ only in case, such as "size" and "Size", both land on "SIZE". A
				// null attributes argument leaves the map empty.
				for (ConnectionStringEntries i = attributes.y(); i.cS(); )
				{
					string key = (string)i.cY();
					this.Attributes.r(key.ToUpper(), attributes.a(key));
				}
			}
		}

		public string GetName()
		{
			string text = this.Name;
			return text;
		}

		public string GetKind()
		{
			string text = this.Kind;
			return text;
		}

		/// <summary>
		/// Fills a fresh ColumnOptions key by key, so the caller gets a map distinct from
		/// Attributes.
		/// </summary>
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
	}
}

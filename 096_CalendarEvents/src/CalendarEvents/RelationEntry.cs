/*
 * Holds one related value and its kind, and renders it as a gContact:relation element or as
 * ContactWriter pairs. When kind.c() holds, a free-text label taken from V() replaces the rel
 * taken from d().
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class RelationEntry
	{
		private string value = "";
		private RelationKind kind = RelationKind.k;
		
		public RelationEntry(String value, RelationKind kind)
		{
			this.value = value;
			this.kind = kind;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(value))
			{
				if (kind.c())
				{
					result = "<gContact:relation label='" + SecurityElement.Escape(kind.V()) + "'>" + StringUtil2.LD(value) + "</gContact:relation>";
				}
				else
				{
					result = "<gContact:relation rel='" + kind.d() + "'>" + StringUtil2.LD(value) + "</gContact:relation>";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		public RelationKind GetKind()
		{
			RelationKind result = kind;
			return result;
		}

		public void WriteFields(ContactWriter paths)
		{
			// Hyphens are removed but case is kept, so a V() of "a-B" gives the key relation_aB#.
			string kindName = kind.V().Replace("-", "");
			if (kind.c())
			{
				paths.tD("relation_customtype#", kindName);
				paths.tD("relation_custom#", value);
			}
			else
			{
				paths.tD("relation_" + kindName + "#", value);
			}
		}
	}
}

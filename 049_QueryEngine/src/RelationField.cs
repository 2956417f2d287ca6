/*
 * Holds one related person's name with a RelationType, and renders it as a gContact:relation
 * element or as keyed values.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class RelationField
	{
		private string name = "";

		private RelationType type = RelationType.Spouse;

		public RelationField(string name, RelationType type)
		{
			this.name = name;
			this.type = type;
		}

		public string ToXml()
		{
			if (StringUtil.yv(name))
			{
				return "";
			}
			// A custom type puts its escaped GetValue in label, and any other type puts GetName in
			// rel. No element is produced when StringUtil.yv is true for the name.
			if (type.IsCustom())
			{
				return string.Concat(new[]
				{
					"<gContact:relation label='",
					System.Security.SecurityElement.Escape(type.GetValue()),
					"'>",
					StringUtil.yJ(name),
					"</gContact:relation>"
				});
			}
			return string.Concat(new[]
			{
				"<gContact:relation rel='",
				type.GetName(),
				"'>",
				StringUtil.yJ(name),
				"</gContact:relation>"
			});
		}

		public RelationType GetKind()
		{
			return type;
		}

		public void WriteProperties(RequestContext2 context)
		{
			// Hyphens are removed but case is kept, so a value 'domestic-partner' gives the key
			// 'relation_domesticpartner#'. For a custom type, this stripped value is what goes
			// under relation_customtype#.
			string key = type.GetValue().Replace("-", "");
			if (type.IsCustom())
			{
				context.HA("relation_customtype#", key);
				context.HA("relation_custom#", name);
				return;
			}
			context.HA("relation_" + key + "#", name);
		}
	}
}

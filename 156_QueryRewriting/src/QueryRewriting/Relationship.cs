/*
 * Holds one part of a relationship string and parses the whole string. Parts are separated by '|',
 * and each has the form name(schema.name), with an optional leading '*' and an optional '@' before
 * the name. ToString writes a part back in that same form, so a parsed part whose bracket held
 * exactly two dotted pieces reads back as written.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting {
/// <summary>
/// Holds one part of a relationship description and its modifiers.
/// </summary>
internal sealed class Relationship
{
	/// <summary>
	/// 0 when the part began with '*', 1 otherwise; ToString writes '*' only for 0.
	/// </summary>
	public Int32 Mode;
	public Boolean IsReference;

	public String Alias = "";

	public String Label = "";

	public String Schema = "";

	public String Name = "";
	public override String ToString()
	{
		TextBuilder d = new TextBuilder();
		if (this.Mode == 0) {
			d.Md("*");
		}

		if (this.IsReference) {
			d.Md("@");
		}

		d.Md(Alias).Md("(");
		d.Md(this.Schema).Md(".").Md(this.Name);
		d.Md(")");

		String _ret = d.ToString();
		return _ret;
	}

	/// <summary>
	/// Parse a String to list of Strings representing subquery parts.
	/// "tableName1(tableName2.pk)|tableName2(pk)|tableName3(tableName2.pk)"
	/// </summary>
	/// <param name="relationship"></param>
	/// <returns></returns>
	public static ColumnList<Relationship> Parse(String relationship)
	{
		// Null or empty input throws, while malformed parts are only skipped.
		if (StringUtil2.CZ(relationship)) {
			throw new LogException("Parse", "The relationship can not be empty");
		}

		String[] parts = StringUtil2.Ue(relationship, true, "|");

		// No parts gives null rather than an empty list.
		if (parts == null || parts.Length <= 0) {
			return null;
		}

		ColumnList<Relationship> v = new ColumnList<Relationship>();
		foreach (String pair in parts) {
			String part = pair;
			int start = part.IndexOf("(");
			int end = part.IndexOf(")");
			// Skips any part without '(' or that opens with '(', and any part without a ')' after
			// the '('.
			if (start <= 0 || end <= start) {
				continue;
			}

			// found one pair
			Relationship spec = new Relationship();

			String name = "";
			int join;

			// The '*' is checked before the '@', so a part must be written with '*' first to have
			// both markers recognized.
			if (part.StartsWith("*"))
			{
				join = 0;
				name = StringHelper.Y(part, 1, start);
			}
			else
			{
				join = 1;
				name = StringHelper.Y(part, 0, start);
			}

			if (name.StartsWith("@")){   
					spec.IsReference = true;
					name = StringHelper.N(name, 1);		
			}
			
			spec.Alias = name;
			spec.Mode = join;
			
			part = StringHelper.Y(part, start + 1, end);

			// Schema and Name are set only when the bracket text splits into exactly two pieces;
			// otherwise they stay empty.
			if (!StringUtil2.CZ(part))
			{
				String[] refs = StringUtil2.Ue(part, true, ".");
				if (refs.Length == 2)
				{
					spec.Schema = refs[0];
					spec.Name = refs[1];
				}
			}
			
			v.Add(spec);
		}

		ColumnList<Relationship> r = v;
		return r;
	}
}

}

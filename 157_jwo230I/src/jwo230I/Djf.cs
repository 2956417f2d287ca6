/*
 * Adds connection rules for metadata filters and split tables, plus helpers for numbered table
 * names and query URLs. jN rejects UseSplitTables combined with MetadataFilters, and g turns the
 * filter list into bit flags. The static helpers append a paging offset or pull a 32-character
 * token from a URL's last segment.
 */
using System;
using evdefen.util;
namespace jwo230I
{
	class Djf : DgP
	{
		protected internal override void jN(bool refresh)
		{
			base.jN(refresh);
			string splitTables = this.A.AP("UseSplitTables");
			string filters = this.A.AP("MetadataFilters");
			if (Hw.Hs(splitTables, false) && !Hw.Fe(filters))
			{
				throw DND.H("Cannot enable UseSplitTables and apply MetadataFilters on the same connection.", new string[0]);
			}
		}
		protected internal int g()
		{
			string filters = this.A.AP("MetadataFilters");
			if (Hw.Fe(filters))
			{
				return 0;
			}
			// Options are trimmed and compared case-insensitively, then ORed in. "Calculated,
			// undefined" gives 1|4 = 5, a repeated option changes nothing, and an unrecognized one
			// throws.
			int flags = 0;
			string[] options = Hw.Iw(filters, ",");
			for (int i = 0; i < options.Length; i++)
			{
				string option = options[i];
				string normalized = option.ToLower().Trim();
				if (normalized.Equals("calculated"))
				{
					flags |= 1;
				}
				else
				{
					if (normalized.Equals("multiinstance"))
					{
						flags |= 2;
					}
					else
					{
						if (normalized.Equals("undefined"))
						{
							flags |= 4;
						}
						else
						{
							throw new wv("Workday", "Unrecognized MetadataFilters option: " + option);
						}
					}
				}
			}
			return flags;
		}
		protected internal string I(string tableName)
		{
			string result;
			// The name comes back unchanged when DUq.W is false or throws, or when there is no
			// underscore.
			try
			{
				if (!DUq.W(this.A))
				{
					result = tableName;
					return result;
				}
			}
			catch (Exception)
			{
				result = tableName;
				return result;
			}
			int index = tableName.LastIndexOf('_');
			if (index == -1)
			{
				result = tableName;
			}
			else
			{
				result = DDE.M(tableName, 0, index);
			}
			return result;
		}
		protected internal string k(string tableName, int index)
		{
			// Numbering is one-based: ("Payees", 0) gives "Payees_1".
			return tableName + "_" + (index + 1);
		}
		protected internal string b()
		{
			return base.b + "/ccx/api/wql/v1/" + this.i;
		}
		public static string H(string url, int offset)
		{
			// An offset of 0 leaves the URL untouched, while 100 appends "&offset=100" using '&'
			// rather than '?'.
			return (offset != 0) ? (url + "&offset=" + offset) : url;
		}
		public static string b(string url)
		{
			if (Hw.Fe(url))
			{
				return null;
			}
			int index = url.LastIndexOf('/');
			if (index == -1)
			{
				return null;
			}
			index++;
			// Returns a result only for a space right after the last slash followed by exactly 32
			// characters that all pass Hw.PY; anything else gives null.
			if (index == url.Length || url[index] != ' ')
			{
				return null;
			}
			index++;
			if (url.Length - index != 32)
			{
				return null;
			}
			for (int i = index; i < url.Length; i++)
			{
				char ch = url[i];
				if (!Hw.PY(ch))
				{
					return null;
				}
			}
			return DDE.vj(url, index);
		}
	}
}

/*
 * Builds a text from string properties kept in p under keys made of a property name and an index,
 * such as "sz_0" or "rFont_1". For each index from 0 through the value under "count", r gets font
 * and color indexes from an eBT created with the font table id and passes that run's settings to
 * it. It then caches eBT.c() in eoa.
 */
using System;
using System.Collections;

namespace rxo200P
{
	/// <summary>
	/// A class containing all the information insize the <c>&lt;rPr&gt;</c> element
	/// </summary>
	internal sealed class eBM
	{
		public string enz = "";

		protected internal Hashtable p = new Hashtable();
		/// <summary>
		/// Once this is set, r returns it without reading p again, so later changes to p do not
		/// reach the output.
		/// </summary>
		protected internal string eoa;
		private int fontTableId;

		public eBM(int fontTableId)
		{
			this.fontTableId = fontTableId;
		}

		/// <summary>
		/// Output a representation of this &lt;rPr&gt;, built from the collected properties.
		/// </summary>
		/// <returns></returns>
		public string r()
		{
			string result;

			// if eoa exists, then use it (as I have already calculated eoa)
			if (eoa == null && p != null)
			{
				int count = -1;
				if (p.ContainsKey("count"))
					count = ParseInt((string)eAR.s(p, "count"), -1);

				// A missing, empty or negative count leaves eoa null, and r returns null. Count is
				// the last index, so "2" covers indexes 0, 1 and 2.
				if (count >= 0)
				{
					eBT fonts = new eBT(fontTableId);
					for (int i = 0; i <= count; i++)
					{
						String fontName = GetValue(p, "rFont_" + i, null);

						int fontIndex = -1;
						// A missing charset gives -1 here but 0 in the font lookup below, which
						// parses the same key again with another default.
						int charset = ParseInt(GetValue(p, "charset_" + i, null), -1);
						if (fontName != null)
							fontIndex = fonts.r(fontName, ParseInt(GetValue(p, "charset_" + i, null), 0));

						String rgb = GetValue(p, "color_rgb_" + i, null);
						int colorIndex = -1;
						if (rgb != null)
						{
							// Only the low 24 bits are kept and split into three bytes, high to
							// low: 0x336699 yields 0x33, 0x66 and 0x99.
							int color = (int)(eAg.lb(rgb) & 0xffffff);
							colorIndex = fonts.g(((color >> 16) & 0xff), ((color >> 8) & 0xff), (color & 0xff));
						}
						fonts.r(
							GetValue(p, "t_" + i, null), // text
							fontIndex, // font
							colorIndex, // color
							charset, // charset
							ParseInt(GetValue(p, "sz_" + i, null), 0), // size
							ParseBool(GetValue(p, "b_" + i, null), false), // bold
							ParseBool(GetValue(p, "i_" + i, null), false), // italic
							ParseBool(GetValue(p, "strike_" + i, null), false), // strike out
							ParseBool(GetValue(p, "outline_" + i, null), false),
							ParseBool(GetValue(p, "shadow_" + i, null), false),
							GetValue(p, "u_" + i, null),
							GetValue(p, "vertAlign_" + i, null)
							);
					}

					eoa = fonts.c();
				}
			}

			result = eoa;
			return result;
		}

		private string GetValue(Hashtable table, string key, string defaultValue)
		{
			string result;
			if (table.ContainsKey(key))
				result = (string)eAR.s(table, key);
			else
				result = defaultValue;
			return result;
		}

		private bool ParseBool(string text, bool defaultValue)
		{
			// TRUE or FALSE in any case is accepted; any other non-empty text throws.
			if (text == null || text.Equals(""))
				return defaultValue;

			if (text.ToUpper().Equals("TRUE"))
				return true;

			if (text.ToUpper().Equals("FALSE"))
				return false;

			throw new Exception("Error parsing boolean value [" + text + "].");
		}

		private int ParseInt(string text, int defaultValue)
		{
			int value;

			if (text == null || text.Equals(""))
				return defaultValue;

			if (!int.TryParse(text, out value))
				throw new Exception("Error parsing long value [" + text + "].");

			return value;
		}
	}
}

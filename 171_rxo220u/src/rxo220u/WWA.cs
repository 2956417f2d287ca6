/*
 * Holds one cell format: font, fill, border and number format ids as strings, alignment settings,
 * apply flags and extra markup. Y compares the ids and alignment fields, but not M or the flags g,
 * o, F, R, m, n, h and X, so formats that differ only in those count as equal. O writes the format
 * as an xf element.
 */
using System;

namespace rxo220u {
internal sealed class WWA
{
	public string C = "";

    public string W = "";

	public string B = "";

    public string s = "";

	public string M = "";

    public bool g , o , F , R , m , n , h , X  ;

    public bool S = false ;

    public bool c = false;

	public bool dxy = false;

	public string a = "";

    public string dxz = "";

    public string U = "";

	public string dya = "";

    public string I = "";

	public string dyb = "";

	public string j = "";

    public string dyc = "";

	/// <summary>
	/// The four ids start as "0", so O writes 0 for any id that was never set.
	/// </summary>
	public WWA()
	{
		C = "0";
		B = "0";
		W = "0";
		s = "0";
	}

	public bool Y(WWA other)
	{
		if (other == null)
		{
			return false;
		}
		return C.Equals(other.C) && W.Equals(other.W) && B.Equals(other.B) && s.Equals(other.s) && a.Equals(other.a) && S == other.S && c == other.c && dxy == other.dxy && dya.Equals(other.dya) && I.Equals(other.I) && dyb.Equals(other.dyb) && j.Equals(other.j) && dyc.Equals(other.dyc) && dxz.Equals(other.dxz) && U.Equals(other.U);
	}

	public void O(ckS output)
	{
		output.Mg("<xf");
		if (F)
		{
			output.Mg(" applyNumberFormat=\"1\"");
		}
		if (R)
		{
			output.Mg(" applyFont=\"1\"");
		}
		if (m)
		{
			output.Mg(" applyFill=\"1\"");
		}
		if (n)
		{
			output.Mg(" applyBorder=\"1\"");
		}
		if (h)
		{
			output.Mg(" applyAlignment=\"1\"");
		}
		// Ids are written in the order font, fill, border, number format; xfId is added only when
		// M is non-empty.
		output.Mg( WSd.A( " fontId=\"{0}\" fillId=\"{1}\" borderId=\"{2}\" numFmtId=\"{3}\"", new string[4] { W, B, s, C }));
		if (!M.Equals(""))
		{
			output.Mg(" xfId=\"" + M + "\"");
		}
		output.Mg(">");
		// h both adds applyAlignment and turns on this child; each alignment attribute appears
		// only when its string is non-empty or its flag is true.
		if (h)
		{
			output.Mg("<alignment ");
			if (!dxz.Equals(""))
			{
				output.Mg(" horizontal=\"" + dxz + "\"");
			}
			if (!U.Equals(""))
			{
				output.Mg(" vertical=\"" + U + "\"");
			}
			if (!a.Equals(""))
			{
				output.Mg(" textRotation=\"" + a + "\"");
			}
			if (S)
			{
				output.Mg(" wrapText=\"1\"");
			}
			if (!dya.Equals(""))
			{
				output.Mg(" indent=\"" + dya + "\"");
			}
			if (!I.Equals(""))
			{
				output.Mg(" relativeIndent=\"" + I + "\"");
			}
			if (c)
			{
				output.Mg(" justifyLastLine=\"1\"");
			}
			if (dxy)
			{
				output.Mg(" shrinkToFit=\"1\"");
			}
			if (!dyb.Equals(""))
			{
				output.Mg(" readingOrder=\"" + dyb + "\"");
			}
			output.Mg("/>");
		}
		// j and dyc are appended verbatim after the alignment, so they must already be valid
		// markup.
		output.Mg(j);
		output.Mg(dyc);
		output.Mg("");
	}
}
}

/*
 * Keeps the list of fonts, where h returns the index of an equal font or appends the new one, and
 * G() writes every font as font XML in index order. G(Font) turns an empty underline value into
 * "none" before adding, so that font writes no u element.
 */
using System;

namespace rxo220u {
internal sealed class WSu
{
	private cup fonts = null;

	public WSu()
	{
		fonts = new cup();
	}

	public void G(Font font)
	{
		if (font.N.Length == 0)
		{
			font.N = "none";
		}
		fonts.Add(font);
	}

	public int h(Font font)
	{
		for (int i = 0; i < fonts.O(); i++)
		{
			if (((Font)fonts.C(i)).j(font))
			{
				return i;
			}
		}
		fonts.Add(font);
		return fonts.O() - 1;
	}

	public object K(int index)
	{
		return fonts.C(index);
	}

	public void T()
	{
		fonts.Clear();
	}

	public int q()
	{
		return fonts.O();
	}

	public string G()
	{
		ckS output = new ckS();
		for (int i = 0; i < fonts.O(); i++)
		{
			Font font = (Font)fonts.C(i);
			output.Mg("<font>");
			string vertAlign = "";
			// Only a non-empty S gives a vertAlign element; the flags below switch on only for the
			// exact string "1": q for strike, y for bold and w for italic.
			if (!font.S.Equals(""))
			{
				vertAlign = WSd.A( "<vertAlign val=\"{0}\" />", new string[1] { font.S });
			}
			string strike = "";
			if (font.q.Equals("1"))
			{
				strike = "<strike />";
			}
			string bold = "";
			if (font.y.Equals("1"))
			{
				bold = "<b />";
			}
			string italic = "";
			if (font.w.Equals("1"))
			{
				italic = "<i />";
			}
			// The underline goes first, then vertAlign, strike, bold and italic, then size and
			// name.
			if (!font.N.Equals("none"))
			{
				output.Mg("<u val=\"" + font.N + "\" />");
			}
			output.Mg(vertAlign + strike + bold + italic);
			output.Mg( WSd.A( "<sz val=\"{0}\" /> <name val=\"{1}\" />", new string[2] { font.m, font.l }));
			// The color element is left out while U still holds its default string, which is also
			// what a new Font starts with.
			if (!font.U.Equals("auto=;indexed=;rgb=;tint=;theme="))
			{
				output.Mg(WSd.U("color", font.U));
			}
			// A is appended as is, so it must already be valid markup.
			output.Mg(font.A);
			output.Mg("</font>");
		}
		return output.ToString();
	}
}
}

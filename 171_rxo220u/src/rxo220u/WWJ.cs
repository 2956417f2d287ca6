/*
 * Keeps the list of borders, where w returns the index of an equal border or appends the new one,
 * so that index serves as the borderId. p writes each stored border as border XML: first the
 * diagonal and outline attributes, then the left, right, top and bottom sides through Side, then
 * the raw markup in m.
 */
namespace rxo220u {
internal sealed class WWJ
{
	private cup borders = null;

	public WWJ()
	{
		borders = new cup();
	}

	/// <summary>
	/// Builds one side element with its style attribute; the color string is passed to WSd.U under
	/// the name color.
	/// </summary>
	private string Side(string name, string style, string color)
	{
		ckS output = new ckS();
		output.Mg( WSd.A( "<{0} style=\"{1}\">", new string[2] { name, style }));
		output.Mg(WSd.U("color", color));
		output.Mg("</" + name + ">");
		return output.ToString();
	}

	public void j(Border border)
	{
		borders.Add(border);
	}

	public int w(Border border)
	{
		for (int i = 0; i < borders.O(); i++)
		{
			if (((Border)borders.C(i)).b(border))
			{
				return i;
			}
		}
		borders.Add(border);
		return borders.O() - 1;
	}

	public object O(int index)
	{
		return borders.C(index);
	}

	public void O()
	{
		borders.Clear();
	}

	public int x()
	{
		return borders.O();
	}

	public string p()
	{
		ckS output = new ckS();
		for (int i = 0; i < borders.O(); i++)
		{
			Border border = (Border)borders.C(i);
			output.Mg("<border");
			// dxx maps to diagonalDown, a to diagonalUp and N to outline.
			if (border.dxx)
			{
				output.Mg(" diagonalDown=\"1\"");
			}
			if (border.a)
			{
				output.Mg(" diagonalUp=\"1\"");
			}
			if (border.N)
			{
				output.Mg(" outline=\"1\"");
			}
			output.Mg(">");
			output.Mg(Side("left", border.V.s, border.V.h));
			output.Mg(Side("right", border.d.s, border.d.h));
			output.Mg(Side("top", border.q.s, border.q.h));
			output.Mg(Side("bottom", border.s.s, border.s.h));
			output.Mg(border.m);
			output.Mg("</border>");
		}
		return output.ToString();
	}
}
}

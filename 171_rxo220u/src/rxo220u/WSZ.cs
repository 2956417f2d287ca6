/*
 * Keeps the list of fills, where S returns the index of an equal fill or appends the new one, so
 * that index serves as the fill's id. O writes every stored fill as fill XML in list order.
 */
namespace rxo220u {
internal sealed class WSZ
{
	private cup fills = null;

	public WSZ()
	{
		fills = new cup();
	}

	public void f(WWY fill)
	{
		fills.Add(fill);
	}

	public int S(WWY fill)
	{
		for (int i = 0; i < fills.O(); i++)
		{
			if (((WWY)fills.C(i)).m(fill))
			{
				return i;
			}
		}
		// With no match the fill goes at the end, so its index is the new count minus one; after E
		// clears the list, ids restart at 0.
		fills.Add(fill);
		return fills.O() - 1;
	}

	public object j(int index)
	{
		return fills.C(index);
	}

	public void E()
	{
		fills.Clear();
	}

	public int C()
	{
		return fills.O();
	}

	public string O()
	{
		ckS output = new ckS();
		for (int i = 0; i < fills.O(); i++)
		{
			WWY fill = (WWY)fills.C(i);
			output.Mg("<fill>");
			output.Mg( WSd.A( " <patternFill patternType=\"{0}\">", new string[1] { fill.A }));
			output.Mg(WSd.U("fgColor", fill.f));
			output.Mg(WSd.U("bgColor", fill.O));
			output.Mg("</patternFill>");
			output.Mg(fill.d);
			output.Mg("</fill>");
		}
		return output.ToString();
	}
}
}

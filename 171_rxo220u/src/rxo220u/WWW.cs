/*
 * Keeps the list of cell formats, where h returns the index of an equal format or appends the new
 * one. Y writes every format in order through WWA.O; the list o is public.
 */
namespace rxo220u {
internal sealed class WWW
{
	public cup o = null;

	public WWW()
	{
		o = new cup();
	}

	public void q(WWA format)
	{
		o.Add(format);
	}

	public int h(WWA format)
	{
		for (int i = 0; i < o.O(); i++)
		{
			if (((WWA)o.C(i)).Y(format))
			{
				return i;
			}
		}
		o.Add(format);
		return o.O() - 1;
	}

	public object Y(int index)
	{
		return o.C(index);
	}

	public void q()
	{
		o.Clear();
	}

	public int h()
	{
		return o.O();
	}

	public string Y()
	{
		ckS output = new ckS();
		for (int i = 0; i < o.O(); i++)
		{
			WWA format = (WWA)o.C(i);
			format.O(output);
		}
		return output.ToString();
	}
}
}

/*
 * Maps number format ids to codes and back, looking first in the WSG table and then in the stored
 * list. WSG.A is a shared id counter: b raises it to the largest id it is given, and j hands out
 * its current value for a new code and then increments it.
 */
using System;

namespace rxo220u {
internal sealed class WWB
{
	private cup formats = null;

	public WWB()
	{
		formats = new cup();
	}

	public void b(NumberFormat format)
	{
		// An empty code is filled from the WSG table when that table knows the id.
		if (format.q.Length == 0)
		{
			string code = WSG.R(format.R);
			if (code != null)
			{
				format.q = code;
			}
		}
		if (!format.R.Equals(""))
		{
			// int.Parse throws if the id is not a whole number.
			int num = int.Parse(format.R);
			if (num > WSG.A)
			{
				WSG.A = num;
			}
		}
		formats.Add(format);
	}

	public string j(NumberFormat format)
	{
		// An empty code and "0" both map to id "0" and are never stored.
		if (!format.q.Equals("") && !format.q.Equals("0"))
		{
			string id = WSG.j(format.q);
			if (id != null)
			{
				return id;
			}
			for (int i = 0; i < formats.O(); i++)
			{
				NumberFormat existing = (NumberFormat)formats.C(i);
				if (existing.q.Equals(format.q))
				{
					return existing.R;
				}
			}
			// For example, if WSG.A is 170, the new code gets id "170" and WSG.A becomes 171.
			if (format.R.Equals(""))
			{
				format.R = string.Concat(WSG.A);
				WSG.A++;
			}
			formats.Add(format);
			return format.R;
		}
		return "0";
	}

	public string Y(string id)
	{
		if (!id.Equals(""))
		{
			string code = WSG.R(id);
			if (code != null)
			{
				return code;
			}
			for (int i = 0; i < formats.O(); i++)
			{
				NumberFormat format = (NumberFormat)formats.C(i);
				if (format.R.Equals(id))
				{
					return format.q;
				}
			}
			// An unknown id gives "0", not null.
			return "0";
		}
		return "0";
	}

	public void j()
	{
		formats.Clear();
	}

	public int f()
	{
		return formats.O();
	}

	public string K()
	{
		ckS output = new ckS();
		for (int i = 0; i < formats.O(); i++)
		{
			output.Mg( WSd.A( "<numFmt numFmtId=\"{0}\" formatCode=\"{1}\" />", new string[2] { ((NumberFormat)formats.C(i)).R, ((NumberFormat)formats.C(i)).q }));
		}
		return output.ToString();
	}
}
}

/*
 * Tracks table parts in three parallel lists: the number taken from each part's path, a WWd reader
 * for it, and a name slot that starts empty. j and G grow and clear all three together, so one
 * index selects the same part in each list.
 */
using System;

namespace rxo220u {
internal class WWl
{
	private cup ids = new cup();

	private cup readers = new cup();

	private cup names = new cup();

	public void j(string path, WSe source)
	{
		int num = ParseId(path);
		// A path that yields no id above zero is skipped, and no reader is made for it.
		if (num > 0)
		{
			WWd wWd = new WWd();
			wWd.tJ(source);
			ids.Add(num);
			readers.Add(wWd);
			names.Add("");
		}
	}

	public void G()
	{
		ids.Clear();
		readers.Clear();
		names.Clear();
	}

	public int d(int index)
	{
		if (index >= 0 && index < ids.O())
		{
			return (int)ids.C(index);
		}
		return -1;
	}

	public void q(int index, string value)
	{
		if (index >= 0 && index < names.O())
		{
			names.w(index, value);
		}
	}

	public string h(int index)
	{
		if (index >= 0 && index < names.O())
		{
			return (string)names.C(index);
		}
		return null;
	}

	public string m(int index)
	{
		if (index >= 0 && index < ids.O())
		{
			return ((WSS)readers.C(index)).h();
		}
		return null;
	}

	public int S()
	{
		return ids.O();
	}

	/// <summary>
	/// Unlike d, h and m, f and Y do no range check, so the index must be valid.
	/// </summary>
	public string f(int index)
	{
		return ((WWd)readers.C(index)).Y();
	}

	public string Y(int index)
	{
		return ((WWd)readers.C(index)).j();
	}

	/// <summary>
	/// Uses the last slash and last dot, and parses the text starting six characters after the
	/// slash; for "xl/tables/table12.xml" the slash is at 9, the dot at 17 and the text starts at
	/// 15.
	/// </summary>
	private int ParseId(string path)
	{
		int num = path.LastIndexOf('/');
		int num2 = path.LastIndexOf('.');
		if (num < num2 && num > 0 && num + 6 < path.Length)
		{
			string source = cuZ.m(path, num + 6, num2);
			// int.Parse throws if that text is not a whole number.
			return int.Parse(source);
		}
		return -1;
	}
}
}

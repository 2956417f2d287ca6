/*
 * Holds one border style as four BorderSide edges, one string of extra markup and three flags. b
 * compares every one of these fields, so an identical border can be found and reused.
 */
using System;

namespace rxo220u {
internal sealed class Border
{
	public BorderSide V = null;

	public BorderSide d = null;

	public BorderSide q = null;

	public BorderSide s = null;

	public string m = "";

	public bool a = false;

	public bool N = false;
    
    public bool dxx = false;

	public Border()
	{
		V = new BorderSide();
		d = new BorderSide();
		q = new BorderSide();
		s = new BorderSide();
	}

	public bool b(Border other)
	{
		if (other == null)
		{
			return false;
		}
		return V.U(other.V) && d.U(other.d) && q.U(other.q) && s.U(other.s) && m.Equals(other.m) && a == other.a && dxx == other.dxx && N == other.N;
	}
}
}

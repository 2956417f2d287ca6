using System;

namespace rxo220u {
internal sealed class WWc
{
	public WWS V = null;

	public WWS d = null;

	public WWS q = null;

	public WWS s = null;

	public string m = "";

	public bool a = false;

	public bool N = false;
    
    public bool dxx = false;

	public WWc()
	{
		V = new WWS();
		d = new WWS();
		q = new WWS();
		s = new WWS();
	}

	public bool b(WWc other)
	{
		if (other == null)
		{
			return false;
		}
		return V.U(other.V) && d.U(other.d) && q.U(other.q) && s.U(other.s) && m.Equals(other.m) && a == other.a && dxx == other.dxx && N == other.N;
	}
}
}

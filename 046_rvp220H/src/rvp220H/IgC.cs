/*
 * Hands all parsing to the SjM in u. Zw creates u unless a subclass already has, using SjM when M
 * is empty and Sjv otherwise. The other overrides pass the content type, characters, source and
 * end signal on to u.
 */
using System.Collections;
using System.Collections.Generic;
namespace rvp220H
{
	/// <summary> Receives/accumulates data structures from the network interface during production. </summary>
	internal class IgC : IKg
	{
	public SjM u;
	public IgC()
	{
	}

	public IgC(CWh context) : base(context)
	{
	}

	public override void ivi()
	{
		base.ivi();
		this.u.r(G);
	}

	public override void Zh(string contentType)
	{
		((Sjj) this.u).F(contentType);
	}

	public override void Zw(CWh context)
	{
		this.b(context);
		if (this.u == null)
		{
			// Subclasses set u before calling Zw, so this choice applies only when u is still
			// null.
			this.u = this.M.e() == 0 ? new SjM(context) : new Sjv(context);
		}
		A.W((ICollection<string>) D);
		if (this.M.e() > 0)
		{
			this.u.NR(this.M);
		}
	}

	public override void ZY(object source)
	{
		// Only a source that is an Sbt is passed on, and it is cast to Sbo; IKr implements both.
		if (source != null && source is Sbt)
		{
			this.u.S((Sbo) source);
		}
	}

	public override void ivL()
	{
		this.u.NQ(A);
		this.u.NR(y);
	}

	public override void kf(char[] buffer, int offset, int count)
	{
		this.u.A(buffer, offset, count);
	}

	public override void ivU()
	{
		// ivU can run while u is still null, so the call is guarded.
		if (this.u != null)
		{
			this.u.D();
		}
	}

	public override string ivf()
	{
		string text = this.u.o();
		return text;
	}
	}
}

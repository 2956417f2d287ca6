/*
 * Hands parsing to the Sjv in e. Zw creates e if it is absent. ivL passes A and then y to e, after
 * first copying every entry of M into y.
 */
using System.Collections;
using System.Collections.Generic;


namespace rvp220H
{
	/// <summary> Receives/accumulates inputitem values from the network
	/// interface.
	/// </summary>
	internal class Ige : IKg
	{
	public Sjv e;
	public Ige()
	{
	}

	public Ige(CWh context) : base(context)
	{
	}

	public override void ivi()
	{
		base.ivi();
		this.e.r(G);
	}

	public override void Zh(string contentType)
	{
		((Sjj) this.e).F(contentType);
	}

	public override void Zw(CWh context)
	{
		this.b(context);
		if (this.e == null)
		{
			this.e = new Sjv(context);
		}
		A.W((ICollection<string>) D);
	}

	public override void ZY(object source)
	{
		if (source != null && source is Sbt)
		{
			this.e.S((Sbo) source);
		}
	}

	public override void ivL()
	{
		this.e.NQ(A);
		// Each key and value in M is added to y before y goes to NR. For example, M {"a":"1"} puts
		// "a"→"1" into y.
		if (this.M.e() > 0)
		{
			ICI iterator = this.M.P();
			while (iterator.Zv())
			{
				string key = (string) iterator.sZ();
				string value = (string) this.M.A(key);
				y.l(key, value);
			}
		}
		this.e.NR(y);
	}

	public override void kf(char[] buffer, int offset, int count)
	{
		this.e.A(buffer, offset, count);
	}

	public override void ivU()
	{
		// ivU can run while e is still null, so the call is guarded.
		if (this.e != null)
		{
			this.e.D();
		}
	}

	public override string ivf()
	{
		string text = this.e.o();
		return text;
	}
	}
}

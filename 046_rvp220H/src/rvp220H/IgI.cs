/*
 * Parses with Sjd, and its ivL passes only A, leaving out NR(y).
 */
namespace rvp220H
{
	internal class IgI : IgC
	{
	public IgI(CWh context) : base(context)
	{
	}

	public override void Zw(CWh context)
	{
		this.u = new Sjd(context);
		base.Zw(context);
	}

	public override void ivL()
	{
		this.u.NQ(A);
	}
	}
}

		
/*
 * Parses with Sjh, and its ivL passes only A, leaving out NR(y).
 */
namespace rvp220H
{
	internal class IgP : IgC
	{
	public IgP(CWh context) : base(context)
	{
	}

	public override void Zw(CWh context)
	{
		this.u = new Sjh(context);
		base.Zw(context);
	}

	public override void ivL()
	{
		this.u.NQ(A);
	}
	}
}

/*
 * Rejects the rsb:pipe keyword: constructing it always throws a deprecation error that points to
 * rsb:call, and running it throws one too.
 */
#region Imports

using dx150O;
using dtt150O;

#endregion

namespace dxo150O
{
internal sealed class LCC : LVf, Lxs, LxN

{
	public LCC(Lkm node) :
		base()
	{
		throw new LVE("deprecated", "The rsb:pipe keyword has been deprecated. Please " +
			"change the script to use rsb:call.", bgu);
	}

	public override void Hl(LOW context)
	{
		throw new CodedException("deprecated", "The rsb:pipe keyword has been deprecated. Please " +
			"change the script to use rsb:call.");
	}
}
}

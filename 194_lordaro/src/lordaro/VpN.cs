/*
 * Supplies two setting sets keyed "true" and "false", each built by VpA.qK with UsePagination on
 * or off; HB returns dN.mG of UsePagination from Hm(), the key that picks between them.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class VpN : Uem
	{
		public override void HR()
		{
			AAS pagedSettings = new AAS();
			VpA.qK(pagedSettings);
			pagedSettings.s(AAY.UsePagination, true);
			O("true", pagedSettings);
			AAS unpagedSettings = new AAS();
			VpA.qK(unpagedSettings);
			unpagedSettings.s(AAY.UsePagination, false);
			O("false", unpagedSettings);
		}

		protected internal override string HB()
		{
			return dN.mG(Hm().BB("UsePagination"));
		}
	}
}

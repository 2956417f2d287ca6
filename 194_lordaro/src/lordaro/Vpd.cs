/*
 * Runs VmR.s with a VpW for the RefreshToken operation, so scopes follow VpW.qE.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class Vpd : VmR, mH
	{
		public void wn(VAz context)
		{
			s(context, new VpW("RefreshToken"));
		}
	}
}

/*
 * Runs VmK.s with a VpW for the AuthURL operation, whose scope rules live in VpW.qE.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class VpY : VmK, mH
	{
		public void wn(VAz context)
		{
			s(context, new VpW("AuthURL"));
		}
	}
}

/*
 * Passes name and parent to pMM and exposes one public static string, E.
 */
namespace rso200I
{
	internal sealed class pMp : pMM
	{
		public static string E = "VALUEOFFUNC";

		public pMp(string name, pjl parent)
			:base(name, parent)
		{
        }
	}
}

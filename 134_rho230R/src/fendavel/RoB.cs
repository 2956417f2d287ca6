/*
 * Checks that a named value is present, in either the RGt settings or the RRY context, and throws
 * WY naming the key when vE.DZ holds for it.
 */
using fendavel;
namespace fendavel
{
	internal class RoB
	{
		public static void H(string name, RGt settings)
		{
			bool missing = vE.DZ(settings.IK(name));
			if (missing)
			{
				throw new WY("CoreException", "A value must be specified for [" + name + "]");
			}
		}

		public static void f(string name, RRY context)
		{
			bool missing = vE.DZ(context.IF(name));
			if (missing)
			{
				throw new WY("CoreException", "A value must be specified for [" + name + "]");
			}
		}
	}
}

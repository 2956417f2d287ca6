/*
 * Starts authorization through dIv bound to AdminAuthURL instead of the default AuthURL.
 */
namespace obdevan
{
	internal class dII : dpO, ce
	{
		// Exposed Methods
		public void iU(Uqm context)
		{
			d(context, new dIv("AdminAuthURL"));
		}
	}
}

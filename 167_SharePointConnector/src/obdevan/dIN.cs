/*
 * Points the request "url" at the site's _api endpoint, then runs G.
 */
namespace obdevan
{
	internal class dIN : dNR, ce	{

		public void iU(Uqm context){
			a(context);
			dIv.J(c, context, day);
			day.oq("url", daz + "_api");
			G(context);
		}
	}
}

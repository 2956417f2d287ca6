/*
 * Clears three base flags, targets the site's _api endpoint, then runs b.
 */
namespace obdevan
{
	internal class dIT : dNg, ce	{

		public void iU(Uqm context){
			a(context);
			dbi = false;
			M = false;
			i = false;
			dIv.J(c, context, day);
			day.oq("url", daz + "_api");
			this.b(context);
		}
	}
}

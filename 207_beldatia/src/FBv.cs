/*
 * Forwards property-name listing and property computation to one FBO instance created with this
 * object and kept for its lifetime.
 */
using System.Data.Common;
using System.Resources;
namespace beldatia
{
	internal class FBv : Ny
	{

		private FBO handler = new FBO();

		public override FgI<string> Bd()
		{
			FgI<string> names = handler.Bd();
			return names;
		}

		public override string cp(string name, xQ context)
		{
			string result = handler.cp(name, context);
			return result;
		}
	}
}

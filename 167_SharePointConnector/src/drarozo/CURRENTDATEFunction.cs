/*
 * Takes fT.A() and returns a new fT built only from its g, D and V parts.
 */
using drarozo;

namespace drarozo
{
	/// <summary>
	/// Summary description for CurrentDateFunction.
	/// </summary>
	internal class CurrentDateFunction : ud
	{
		public CurrentDateFunction()
			: base("CURRENT_DATE", 5, 0, 0)
		{
		}

		public override object Ha(GBr driver, object[] args)
		{
			o(args);
			fT date = fT.A();

			return new fT(date.g(), date.D(), date.V());
		}
	}
}

/*
 * Base for types whose AO returns lXd entries. It holds a database X, a catalog cxx with a preset
 * default, and a handler R, each set through its own method. y returns uSX when NJ.wP holds for
 * Relational and model, and uSa otherwise.
 */
namespace dgp200P
{
	internal abstract class uSW
	{
		protected internal string X = null;
		protected internal string cxx = "EvdeFen";
		protected internal uha R;
		public abstract lXd[] AO();
		public void i(string catalog)
		{
			this.cxx = catalog;
		}
		public void p(uha handler)
		{
			this.R = handler;
		}
		public void x(string database)
		{
			this.X = database;
		}
		public static uSW y(string model)
		{
			bool flag = !NJ.wP("Relational", model);
			uSW result;
			if (flag)
			{
				result = new uSa();
			}
			else
			{
				result = new uSX();
			}
			return result;
		}
	}
}

/*
 * bG has the same shape as CuB, but the AzureAD branch goes to Cuk, R also runs after either
 * branch, and ly sends q with a Cjs.
 */
using cuu2d0;

namespace cao220y
{
	internal class Cuv : Cui, tGa
	{
		public string bz()
		{
			string result = "";
			return result;
		}
		
		public void bG(sns context) 
		{
			this.k(context);
			
			if (tEv.Ay(d.sn("AuthScheme"),"AzureAD"))
			{
				new Cuk().bG(context);
			}
			else
			{
				this.R(context);
			}
			
			this.R(context);

		}

		protected internal override void ly()
		{
			fej.sI(new Cjs(), ((CuD)this).q);
		}
	}
}

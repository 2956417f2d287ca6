/*
 * bG calls k, then hands off to CuO when tEv.Ay finds the AuthScheme value equal to "AzureAD";
 * otherwise it runs inherited R, whose ly hook passes q to fej.sI with a Cjt.
 */
using cuu2d0;

namespace cao220y
{
	internal class CuB : Cui, tGa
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
				new CuO().bG(context);
			}
			else
			{
				this.R(context);
			}
		}

		protected internal override void ly()
		{
			fej.sI(new Cjt(), ((CuD)this).q);
		}
	}
}

/*
 * bG calls inherited Cua.W with a CxC made from "AuthURL".
 */
namespace cao220y
{
	internal class Cuk : Cua, tGa
	{
		public void bG(sns context)
		{
			W(context, new CxC("AuthURL"));
		}
	}
}

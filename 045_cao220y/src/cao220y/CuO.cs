/*
 * bG passes the context to inherited J with a CxC made from "AccessToken".
 */
namespace cao220y
{
	internal class CuO : CuR, tGa
	{
		public void bG(sns context)
		{
			J(context, new CxC("AccessToken"));
		}
	}
}

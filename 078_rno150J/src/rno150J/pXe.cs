/*
 * Empty class with only a public parameterless constructor.
 */
namespace rno150J
{
	internal class pXe
	{
		public pXe()
		{
		}
	}

}

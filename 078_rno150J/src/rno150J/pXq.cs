/*
 * Empty class whose only member is a parameterless constructor.
 */
namespace rno150J
{
	internal class pXq
	{
		public pXq()
		{
		} // constructor
	}
}

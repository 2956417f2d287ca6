/*
 * Empty class with only a public parameterless constructor.
 */
using dlb211e;
namespace QueryEngine
{
	internal class ReservedScope
	{
		public ReservedScope()
		{
		}
	}
}

/*
 * Empty RjF subclass that adds only a public parameterless constructor.
 */
using ruo220N;

namespace ruo220N
{
	internal class SqlDelete : RjF
	{
		public SqlDelete()
		{
		}
	}
}

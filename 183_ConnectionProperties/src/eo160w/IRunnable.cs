/*
 * Single-method contract for work that runs with no arguments and returns nothing.
 */
namespace eo160w
{
	internal interface IRunnable
	{
		void Run();
	}
}

/*
 * Contract for objects that accept an hp log through a single setter.
 */
namespace eo160w
{
	internal interface ILogTarget
	{
		void SetLog(hp log);
	}
}

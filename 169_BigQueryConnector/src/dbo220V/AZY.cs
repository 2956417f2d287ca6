/*
 * Declares aZy, a wsH subclass that adds nothing beyond an empty constructor.
 */
namespace dbo220V
{
	internal class aZy : wsH
	{
		public aZy()
		{
		}
	}
}

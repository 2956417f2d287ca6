/*
 * Declares a sealed class that only passes its id and name to IdentifiedBase.
 */
namespace App.Reporting
{
	internal sealed class IdentifiedValue : IdentifiedBase
	{
		public IdentifiedValue(int id, string name) : base(id, name)
		{
		}
	}
}

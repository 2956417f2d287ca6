/*
 * Keeps the Cpt passed to ci in public field F, replacing any earlier one.
 */
namespace welleFen
{
	internal sealed class Coo : @do
	{
		public Cpt F;

		public void ci(Cpt connection)
		{
			F = connection;
		}
	}
}

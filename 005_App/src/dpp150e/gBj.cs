/*
 * Supplies a new gBP instance as the BM returned by CG.
 */
namespace dpp150e
{
	internal  sealed class gBj : Lt
	{
		public override BM CG()
		{
			BM snpctrlr = new gBP();
			return snpctrlr;
		}
	}
}

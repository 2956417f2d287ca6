/*
 * Declares members passing an integer, adding an SBp, and listing SBp items.
 */
namespace eeo160j
{
	internal interface SBB
	{
		int Lp();

		void GM(int value);

		void GE(SBp item);

		SlF<SBp> LI();
	}
}

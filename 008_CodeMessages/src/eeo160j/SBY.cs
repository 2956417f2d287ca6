/*
 * Declares storing an SBp and SXB under an SQG key, lookup by key and index, and clearing.
 */
namespace eeo160j
{
	internal interface SBY
	{
		void I(SQG key, SBp item, SXB value, bool flag);

		SBR<SBp, SXB> TL(SQG key, int index);

		void Clear();
	}
}

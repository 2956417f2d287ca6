/*
 * One void member and one accessor over the same type.
 */
namespace ks230A
{
	internal interface Plo
	{
		void Vu(bX A);

		bX JG();
	}
}

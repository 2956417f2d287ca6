/*
 * Returns kY items for a name, accepts a kY, and tests two strings together.
 */
namespace eeo160j
{
	internal interface SSp
	{
		kY Dv(string name);

		kY DM(string name);

		void DE(kY item);

		bool jB(string first, string second);
	}
}

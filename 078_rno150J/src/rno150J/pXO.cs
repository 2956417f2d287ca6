/*
 * CASE column: conditions in P, results in T at matching indexes, and the else result in S.
 */
namespace rno150J
{
	internal sealed class pXO : YZ
	{
		// Fields
		public XFW<MG> P;
		public XFW<YZ> T;
		public YZ S;

		public pXO(string name)
			: base("")
		{
		}
	}

}

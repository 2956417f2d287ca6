/*
 * Holds one comment text run; h() writes the optional n markup and the W text inside r and t
 * elements.
 */
using WWV;

namespace rxo220u
{
sealed class WcZ
{
	public string h()
	{
		ckS ckS1 = new ckS();
		ckS1.Mg("<r>");
		if (!pO.YF(n))
		{
			ckS1.Mg(n);
		}

		ckS1.Mg("<t>");
		ckS1.Mg(W);
		ckS1.Mg("</t>");
		ckS1.Mg("</r>");
		string ret = ckS1.ToString();
		return ret;
	}

	internal string W = "";

	internal string n = "";
}
}

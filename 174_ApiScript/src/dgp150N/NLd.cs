/*
 * Yb passes a new NBY to context.gS, and cq reports no description.
 */
namespace dgp150N
{
	internal class NLd : dgp129N.CW
	{
		public string cq()
		{
			string result = null;
			return result;
		}

		public void Yb(dgp134N.NaF context)
		{
			context.gS(new dgp129N.NBY());
		}
	}
}

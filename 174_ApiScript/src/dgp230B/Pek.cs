/*
 * Insert variant that skips MM preparation, sets NP(true) on any plan from base wr, runs Ae
 * directly and returns agent unchanged from Cj.
 */
namespace dgp230B
{
	/// <summary>Implements the InsertStatement class for the MongoDB provider.</summary>
	internal sealed class Pek : PuM
	{
		protected internal override void MM()
		{
		}

		protected internal override Hk wr(Dc aqpMiddleware, jPb query)
		{
			Hk result = base.wr(aqpMiddleware, query);
			if (result != null)
			{
				result.NP(true);
			}

			return result;
		}

		protected internal override eD Ms()
		{
			eD result = Ae();
			return result;
		}

		protected internal override eD Cj(eD agent)
		{
			eD result = agent;
			return result;
		}
	}
}

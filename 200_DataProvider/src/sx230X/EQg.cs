/*
 * Fills two static rule lists, X and A, with separate instances of the same five rule types in the
 * same order; the private constructor blocks instantiation.
 */
namespace sx230X
{
	internal sealed class EQg
	{
		public static EoZ<EQI> X;

		public static EoZ<EQI> A;

		static EQg()
		{
			X = new EoZ<EQI>();
			A = new EoZ<EQI>();
			EoZ<EQI> firstRules = X;
			firstRules.Add(new EKQ());
			firstRules.Add(new EKs());
			firstRules.Add(new EKK());
			firstRules.Add(new EKm());
			firstRules.Add(new EKZ());
			EoZ<EQI> secondRules = A;
			secondRules.Add(new EKQ());
			secondRules.Add(new EKs());
			secondRules.Add(new EKK());
			secondRules.Add(new EKm());
			secondRules.Add(new EKZ());
		}

		private EQg()
		{
		}
	}
}

/*
 * Bundles an elliptic curve domain: the curve, a generator point, an order and a cofactor. The
 * constructor checks its inputs in a fixed order and throws on the first failure, so a built
 * instance never holds a null curve, generator or order.
 */
using System;

namespace rho230R
{
	internal sealed class DrG
	{
		private DrU curve = null;

		private DrH generator = null;

		private Dpi order = null;

		private int cofactor = 0;

		public DrG(DrU curveValue, DrH generatorValue, Dpi orderValue, int cofactorValue)
		{
			bool valid = !(curveValue == null);
			if (!valid)
			{
				throw new NullReferenceException("Curve is null");
			}
			valid = !(generatorValue == null);
			if (!valid)
			{
				throw new NullReferenceException("G is null");
			}
			valid = !(orderValue == null);
			if (!valid)
			{
				throw new NullReferenceException("N is null");
			}
			// The order passes only when its e() returns 1; any other result throws with the "not
			// positive" message.
			valid = (orderValue.e() == 1);
			if (!valid)
			{
				throw new ArgumentException("N is not positive");
			}
			// A cofactor of 0 or -1 throws, while 1 passes.
			valid = (cofactorValue > 0);
			if (!valid)
			{
				throw new ArgumentException("H is not positive");
			}
			curve = curveValue;
			generator = generatorValue;
			order = orderValue;
			cofactor = cofactorValue;
		}

		public DrU B()
		{
			DrU result = curve;
			return result;
		}

		public DrH c()
		{
			DrH result = generator;
			return result;
		}

		public Dpi x()
		{
			Dpi result = order;
			return result;
		}
	}
}

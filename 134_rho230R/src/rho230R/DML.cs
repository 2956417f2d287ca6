/*
 * Wraps an EdDSA algorithm number and rejects anything other than 3, 4, 5 or 6 at construction, so
 * x() only returns one of those values.
 */
namespace rho230R
{
	internal sealed class DML
	{
		public DML(int algorithm)
		{
			if (!(algorithm == 3 || algorithm == 4 || algorithm == 5 || algorithm == 6))
			{
				throw new SWO(280, "Invalid EdDSA algorithm.");
			}
			this.algorithm = algorithm;
		}

		public int x()
		{
			int result = this.algorithm;
			return result;
		}

		private int algorithm;
	}
}

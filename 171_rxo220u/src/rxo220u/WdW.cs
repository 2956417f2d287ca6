/*
 * Moves one numeric argument away from zero to an even value. Non-negative input, zero included,
 * goes through WJu.R, and negative input goes through WJu.m. A result that leaves a remainder mod
 * 2 is then stepped one further from zero: up when non-negative, down when negative.
 */
namespace rxo220u
{
	internal sealed class WdW : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double[] number;
			double value;
			object result;
			number = new double[] { 0 };
			bool ok = WJO.n(args[0], number, flag);
			if (!ok)
			{
				result = WJR.F;
				return result;
			}
			value = number[0];
			if (!(value < 0))
			{
				value = WJu.R(value);
				if (value % 2 != 0)
				{
					value++;
				}

			}
			else
			{
				value = WJu.m(value);
				if (value % 2 != 0)
				{
					value--;
				}
			}
			result = WJO.j(value);
			return result;
		}

		public override int Py()
		{
			int count = 1;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "EVEN";
			return name;
		}
	}
}

/*
 * Computes a least common multiple over any number of integer arguments. ov walks args and expands
 * each WJI argument into values through S(false), while any other argument is taken directly. A
 * WJR value is returned at once, and a value WJO.V cannot convert returns WJR.F. Each converted
 * integer is folded into a running multiple that starts at 1.
 */
namespace rxo220u
{
	internal sealed class WdQ : WAX
	{
		public override bool tt(int index)
		{
			bool accepted = index > 0;
			return accepted;
		}

		public override object ov(object[] args, bool flag)
		{
			int[] number;
			int multiple, i;
			object[] values;
			int j;
			object value;
			number = new int[] { 0 };
			multiple = 1;
			for (i = 0; i < args.Length; i++)
			{
				if (args[i] is WJI)
				{
					values = ((WJI)(args[i])).S(false);
					for (j = 0; j < values.Length; j++)
					{
						value = values[j];
						if (value is WJR)
						{
							return value;
						}
						if (!WJO.V(value, number, flag))
						{
							return WJR.F;
						}
						multiple = LeastCommonMultiple(number[0], multiple);
					}
				}
				else
				{
					if (args[i] is WJR)
					{
						return args[i];
					}
					if (!WJO.V(args[i], number, flag))
					{
						return WJR.F;
					}
					multiple = LeastCommonMultiple(number[0], multiple);
				}
			}
			// With no arguments the loop never runs, so 1 is returned.
			return multiple;
		}

		public override int Py()
		{
			int count = 255;
			return count;
		}

		public override int Pa()
		{
			int count = 1;
			return count;
		}

		public override string PD()
		{
			string name = "LCM";
			return name;
		}

		private int LeastCommonMultiple(int first, int second)
		{
			int result;
			// When both inputs are 0, 0 is returned without calling WJU.q.
			bool ok = first != 0 || second != 0;
			if (!ok)
			{
				result = 0;
				return result;
			}
			// First is divided by the GCD before the multiplication, so the intermediate value
			// stays within the range of the result.
			result = first / WJu.q(first, second) * second;
			return result;
		}
	}
}

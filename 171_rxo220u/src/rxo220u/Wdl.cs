/*
 * Reduces any number of integer arguments to a single value by folding each one into a running
 * divisor through WJu.q. WJI arguments are expanded through S(true), and other arguments are used
 * directly.
 */
namespace rxo220u
{
	internal sealed class Wdl : WAX
	{
		public override bool tt(int index)
		{
			bool accepted = index > 0;
			return accepted;
		}

		public override object ov(object[] args, bool flag)
		{
			int[] number;
			int divisor, i;
			object[] values;
			int j;
			object value;
			number = new int[] { 0 };
			// The divisor starts at 0, so with no arguments 0 is returned.
			divisor = 0;
			for (i = 0; i < args.Length; i++)
			{
				if (args[i] is WJI)
				{
					values = ((WJI)(args[i])).S(true);
					for (j = 0; j < values.Length; j++)
					{
						value = values[j];
						// A WJR value inside an expanded range stops the walk and is returned as
						// is. A value WJO.V cannot convert returns WJR.F.
						if (value is WJR)
						{
							return value;
						}
						if (!WJO.V(value, number, flag))
						{
							return WJR.F;
						}
						divisor = WJu.q(number[0], divisor);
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
					divisor = WJu.q(number[0], divisor);
				}
			}
			return divisor;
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
			string name = "GCD";
			return name;
		}
	}
}

/*
 * Averages numeric values from any number of arguments, with WJI arguments expanded through
 * S(true). A WJR value is returned at once. Values WJO.n cannot convert are skipped rather than
 * failing the call.
 */
namespace rxo220u
{
	internal sealed class Wpk : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			double sum = 0;
			int count = 0;
			double[] number;
			int i;
			object[] values;
			int j;
			object value, result;
			number = new double[] { 0 };
			for (i = 0; i < args.Length; i++)
			{
				if (args[i] is WJI)
				{
					values = ((WJI)(args[i])).S(true);
					for (j = 0; j < values.Length; j++)
					{
						value = values[j];
						if (value is WJR)
						{
							return value;
						}
						if (WJO.n(value, number, flag))
						{
							sum += number[0];
							count++;
						}
					}
				}
				else
				{
					if (args[i] is WJR)
					{
						return args[i];
					}
					if (WJO.n(args[i], number, flag))
					{
						sum += number[0];
						count++;
					}
				}
			}
			// If nothing converted, WJR.X is returned instead of dividing by zero. Example: values
			// 2, 4 and 9 give 15/3=5.
			if (count == 0)
			{
				result = WJR.X;
			}
			else
			{
				result = WJO.j(sum / count);
			}
			return result;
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
			string name = "AVERAGE";
			return name;
		}
	}
}

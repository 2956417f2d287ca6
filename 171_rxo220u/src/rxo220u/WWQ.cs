/*
 * Wraps the base cell store so that reads unwrap WXJ values. or and Hy give back the WXJ's o value
 * in place of the wrapper (Hy rewrites the array in place), while j gives back the WXJ's Pv text.
 */
namespace rxo220u {
internal class WWQ : WSQ
{
	public override object or(int row, int column)
	{
		object obj = base.or(row, column);
		if (obj is WXJ)
		{
			return ((WXJ)obj).o;
		}
		return obj;
	}

	public override bool Hy(int[] rows, int[] columns, object[] values)
	{
		bool result = base.Hy(rows, columns, values);
		if (values != null)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] is WXJ)
				{
					values[i] = ((WXJ)values[i]).o;
				}
			}
		}
		return result;
	}

	public string j(int row, int column)
	{
		object obj = base.or(row, column);
		if (obj is WXJ)
		{
			return ((WXJ)obj).Pv();
		}
		// Any value that is neither a WXJ nor a string makes this cast throw.
		return (string)obj;
	}
}
}

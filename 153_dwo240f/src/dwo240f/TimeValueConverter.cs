/*
 * Turns a time value into a formatted result for a column. Null becomes DBNull. A TimeSpan is
 * rebuilt as an Af from its ticks, an Af goes straight to Af.m, an Ek returns its own ToString,
 * and other types throw.
 */
namespace dwo240f
{
	internal sealed class TimeValueConverter : Mh
	{
		public object DC(object value, PC column)
		{
			string format;
			Af time;
			object result;
			bool condition = !(value == null);
			if (!condition)
			{
				result = System.DBNull.Value;
			}
			else
			{
				format = "HH:mm:ss.fff";
				// Column.bbz replaces the default pattern only when LA.Gh returns false for it.
				condition = LA.Gh(column.bbz);
				if (!condition)
				{
					format = column.bbz;
				}
				condition = !(value is System.TimeSpan);
				if (!condition)
				{
					time = new Af(((System.TimeSpan)value).Ticks);
					result = time.m(format, column.s);
				}
				else
				{
					condition = !(value is Af);
					if (!condition)
					{
						result = ((Af)value).m(format, column.s);
					}
					else
					{
						// Ek values ignore the pattern and column.s entirely.
						condition = !(value is Ek);
						if (!condition)
						{
							result = value.ToString();
						}
						else
						{
							throw new MelmeTro.RSBException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
						}
					}
				}
			}
			return result;
		}
	}
}

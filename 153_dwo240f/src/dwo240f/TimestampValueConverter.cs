/*
 * Follows the same path as the date converter but defaults to a pattern with time, milliseconds
 * and offset. DateTime and Af values go through Af.m, null gives DBNull, and other types throw.
 */
namespace dwo240f
{
	internal sealed class TimestampValueConverter : Mh
	{
		public object DC(object value, PC column)
		{
			string format;
			Af timestamp;
			object result;
			bool condition = !(value == null);
			if (!condition)
			{
				result = System.DBNull.Value;
			}
			else
			{
				format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
				// When LA.Gh returns false, column.bbz replaces this whole pattern, offset
				// included.
				condition = LA.Gh(column.bbz);
				if (!condition)
				{
					format = column.bbz;
				}
				condition = !(value is System.DateTime);
				if (!condition)
				{
					timestamp = new Af(((System.DateTime)value).Ticks);
					result = timestamp.m(format, column.s);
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
						throw new MelmeTro.RSBException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
					}
				}
			}
			return result;
		}
	}
}

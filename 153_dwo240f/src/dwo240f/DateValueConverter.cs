/*
 * Turns a date value into the result of Af.m for a column. Null becomes DBNull. A DateTime is
 * first rebuilt as an Af from its ticks, an Af is used as is, and any other type throws
 * RSBException.
 */
namespace dwo240f
{
	internal sealed class DateValueConverter : Mh
	{
		public object DC(object value, PC column)
		{
			string format;
			Af date;
			object result;
			bool condition = !(value == null);
			if (!condition)
			{
				result = System.DBNull.Value;
			}
			else
			{
				format = "yyyy-MM-dd";
				// The ISO date pattern stays unless LA.Gh returns false for column.bbz; in that
				// case column.bbz becomes the pattern.
				condition = LA.Gh(column.bbz);
				if (!condition)
				{
					format = column.bbz;
				}
				condition = !(value is System.DateTime);
				if (!condition)
				{
					date = new Af(((System.DateTime)value).Ticks);
					result = date.m(format, column.s);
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
						throw new MelmeTro.RSBException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
					}
				}
			}
			return result;
		}
	}
}

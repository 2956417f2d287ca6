/*
 * Picks and runs a converter that turns a source column value into text for a target column.
 * CreateCaster switches on the source column's precision code and returns a caster only when the
 * target code is 16, the nText case; every other pair yields null. Each caster maps null input to
 * DBNull.Value. The date and time casters use a default pattern that c.fjt can replace. The number
 * and UUID casters format through DataValueConverter.Default under the culture named by c.G.
 */
using System;

namespace QueryEngine
{
	//INTERNAL
	internal sealed class ValueCastFactory
	{
		// Returns the value caster for the pair of column types
		public static ValueCaster CreateCaster(ColumnMetadata b, ColumnMetadata c) {
			int d = b.GetPrecision();
			int e = c.GetPrecision();
			// Only the source precision is switched on. Each listed source code still needs a
			// target of 16, and an unlisted source code falls through to the final null even for
			// an nText target.
			switch(d)
			{
				case 6://Datetime
				{
					return ((e == 16) ? new TimestampValueCast() : null);//nText
				}
				case 17://Time
				{
					return ((e == 16) ? new TimeValueCast() : null);//nText
				}
				case 5://Date
				{
					return ((e == 16) ? new DateValueCast() : null);//nText
				}
				case 2://byte
				case 7://double
				case 8://long
				case 10://short
				case 11://uint
				case 12://ulong
				case 15://float
				case 21://VarNumeric
				{
					return ((e == 16) ? new NumberValueCast() : null);//nText
				}
				case 9://UUID
				{
					return ((e == 16) ? new UuidVarcharCast() : null);//nText
				}
			}
			return null;
		}
	}
	
	internal sealed class TimestampValueCast : ValueCaster
	{
		public object Cast(object b, AlterOptions c) {
			// Constraints
			if(b == null)
				return System.DBNull.Value;

			// Formatting
			string d = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			// A format from the options replaces the default pattern unless StringUtil.yv rejects
			// it.
			if(!StringUtil.yv(c.fjt))
				d = c.fjt;

			// Cast
			if(b is System.DateTime)
			{
				// A DateTime is rewrapped by its ticks, so both accepted input types format
				// through the same DateTimeValue.R call with c.i.
				DateTimeValue e_ = new DateTimeValue( ((System.DateTime)b).Ticks );
				return e_.R(d, c.i);
			}
			if(b is DateTimeValue)
			{
				return ((DateTimeValue)b).R(d, c.i);
			}
			
			throw new SinkException("TimeStampValueCast", "The column type() is not the same as the object type(" + b.GetType().Name + ")");
		}
	}
	
	internal sealed class TimeValueCast : ValueCaster
	{
		public object Cast(object b, AlterOptions c) {
			// Constraints
			if(b == null)
				return System.DBNull.Value;

			// Formatting
			string d = "HH:mm:ss.fff";
			if(!StringUtil.yv(c.fjt))
				d = c.fjt;

			// Cast
			if(b is System.TimeSpan)
			{
				// TimeSpan ticks are used as DateTimeValue ticks, so the span is formatted as a
				// time counted from tick zero.
				DateTimeValue e_ = new DateTimeValue( ((System.TimeSpan)b).Ticks );
				return e_.R(d, c.i);
			}
			if(b is DateTimeValue)
			{
				return ((DateTimeValue)b).R(d, c.i);
			}
			if ( b is TimeValue )
			{
				// A TimeValue is returned through its own ToString, so the format pattern is
				// ignored for it.
				return b.ToString();
			}
			
			throw new SinkException("TimeValueCast", "The column type() is not the same as the object type(" + b.GetType().Name + ")");
		}
	}

	internal sealed class DateValueCast : ValueCaster
	{
		public object Cast(object b, AlterOptions c) {
			// Constraints
			if(b == null)
				return System.DBNull.Value;
			
			// Formatting
			string d = "yyyy-MM-dd";
			if(!StringUtil.yv(c.fjt))
				d = c.fjt;
			
			// Cast
			if(b is System.DateTime)
			{
				DateTimeValue e_ = new DateTimeValue( ((System.DateTime)b).Ticks );
				return e_.R(d, c.i);
			}
			if(b is DateTimeValue)
			{
				return ((DateTimeValue)b).R(d, c.i);
			}
			
			throw new SinkException("DateValueCast", "The column type() is not the same as the object type(" + b.GetType().Name + ")");
		}
	}
	
	internal sealed class NumberValueCast : ValueCaster
	{
		public object Cast(object b, AlterOptions c) {
			// Constraints
			if(b == null)
				return System.DBNull.Value;
			
			// Cast
			try
			{
				// The culture is set on DataValueConverter.Default before each format. An unknown
				// culture name makes the CultureInfo constructor throw, and that error is
				// rewrapped as SinkException.
				DataValueConverter.Default.SetCulture(new System.Globalization.CultureInfo(c.G));
				return (DataValueConverter.Default.FormatValue(b));
			}
			catch(System.Exception e)
			{
				throw new SinkException("NumberValueCast", e.Message);
			}
		}
	}
	
	internal sealed class UuidVarcharCast : ValueCaster
	{
		public object Cast(object b, AlterOptions c) {
			// Constraints
			if(b == null)
				return System.DBNull.Value;
			
			// Cast
			try
			{
				DataValueConverter.Default.SetCulture(new System.Globalization.CultureInfo(c.G));
				string d = DataValueConverter.Default.FormatValue(b);
				// ToUpper with no argument uses the current culture's casing rules.
				return d.ToUpper();
			}
			catch(System.Exception e)
			{
				throw new SinkException("UUID2VarcharCast", e.Message);
			}
		}
	}
}

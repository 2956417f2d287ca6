/*
 * Chooses and implements converters for copying a column value from a source type to a target
 * type. The factory reads both columns' DbTypes and returns a converter, or null when none of its
 * cases applies. Date and time values become strings through a format string, numbers and GUIDs
 * become strings through the supplied command, and numbers can be converted to another numeric
 * type.
 */
namespace ConnectionProperties
{
	using System;
	using System.Data;

	internal sealed class ValueCastFactory
	{
		/// <summary>
		/// Returns null for a date, time or GUID source with a non-string target, for a numeric
		/// source of the same type as the target or with a target that is neither a string nor a
		/// listed numeric type, and for any other source type. An Int32 source with an Int64 target
		/// gets NumericCast(Int64), while Boolean to Boolean gets null.
		/// </summary>
		public static IValueRetriever CreateCast(ColumnInfo source, ColumnInfo target, CacheOptions options, QueryCommand converter)
		{
			DbType sourceType = (DbType)source.GetDataType();
			DbType targetType = (DbType)target.GetDataType();
			// String and StringFixedLength both count as string targets.
			bool targetIsString = targetType == DbType.String || targetType == DbType.StringFixedLength;
			IValueRetriever cast;
			switch (sourceType)
			{
				case DbType.DateTime:
					cast = targetIsString ? new TimeStampCast() : null;
					break;
				case DbType.Time:
					cast = targetIsString ? new TimeCast() : null;
					break;
				case DbType.Date:
					cast = targetIsString ? new DateCast() : null;
					break;
				case DbType.Boolean:
				case DbType.Decimal:
				case DbType.Double:
				case DbType.Int16:
				case DbType.Int32:
				case DbType.Int64:
				case DbType.SByte:
				case DbType.Single:
				case DbType.VarNumeric:
					if (targetIsString)
						cast = new NumberCast(converter);
					else if (sourceType == targetType)
						cast = null;
					else if (targetType == DbType.Int32 || targetType == DbType.Int64 || targetType == DbType.SByte || targetType == DbType.Int16
						|| targetType == DbType.Single || targetType == DbType.Double || targetType == DbType.Decimal || targetType == DbType.VarNumeric)
						cast = new NumericCast((int)targetType);
					else
						cast = null;
					break;
				case DbType.Guid:
					cast = targetIsString ? new Uuid2VarcharCast(converter) : null;
					break;
				default:
					cast = null;
					break;
			}
			return cast;
		}
	}

	/// <summary>
	/// Formats a DateTime or DecimalRange as text; null becomes DBNull and any other type throws.
	/// </summary>
	internal sealed class TimeStampCast : IValueRetriever
	{
		public object Retrieve(object value, CacheOptions options)
		{
			if (value == null)
				return DBNull.Value;

			// A non-empty DateTimeFormat option replaces this default; the time and date casts
			// below do the same.
			string time = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			if (!StringUtil2.IsNullOrEmpty(options.DateTimeFormat))
				time = options.DateTimeFormat;

			if (value is DateTime)
			{
				// The ticks are wrapped in a DecimalRange so both accepted input types share one
				// formatting call.
				DecimalRange d2 = new DecimalRange(((DateTime)value).Ticks);
				return d2.Format(time, options.FormatProvider);
			}
			if (value is DecimalRange)
			{
				return ((DecimalRange)value).Format(time, options.FormatProvider);
			}
			else
				throw new ProviderException("TimeStampValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
		}
	}

	/// <summary>
	/// Like the timestamp cast, but also accepts TimeValue, which is returned through its own
	/// ToString and ignores the format option.
	/// </summary>
	internal sealed class TimeCast : IValueRetriever
	{
		public object Retrieve(object value, CacheOptions options)
		{
			if (value == null)
				return DBNull.Value;

			string c = "HH:mm:ss.fff";
			if (!StringUtil2.IsNullOrEmpty(options.DateTimeFormat))
				c = options.DateTimeFormat;

			if (value is TimeSpan)
			{
				DecimalRange d = new DecimalRange(((TimeSpan)value).Ticks);
				return d.Format(c, options.FormatProvider);
			}
			if (value is DecimalRange)
			{
				return ((DecimalRange)value).Format(c, options.FormatProvider);
			}
			if (value is TimeValue)
			{
				return value.ToString();
			}
			else
				throw new ProviderException("TimeValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
		}
	}

	/// <summary>
	/// Same shape as the timestamp cast with a date-only default format.
	/// </summary>
	internal sealed class DateCast : IValueRetriever
	{
		public object Retrieve(object value, CacheOptions options)
		{
			if (value == null)
				return DBNull.Value;

			string c = "yyyy-MM-dd";
			if (!StringUtil2.IsNullOrEmpty(options.DateTimeFormat))
				c = options.DateTimeFormat;

			if (value is DateTime)
			{
				DecimalRange d = new DecimalRange(((DateTime)value).Ticks);
				return d.Format(c, options.FormatProvider);
			}
			if (value is DecimalRange)
			{
				return ((DecimalRange)value).Format(c, options.FormatProvider);
			}
			else
				throw new ProviderException("DateValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
		}
	}

	/// <summary>
	/// Converts a number to text through the supplied command; null becomes DBNull, and a
	/// conversion error is rethrown as a ProviderException that keeps only the message.
	/// </summary>
	internal sealed class NumberCast : IValueRetriever
	{
		private QueryCommand m_Delegate;
		public NumberCast(QueryCommand del)
		{
			this.m_Delegate = del;
		}

		public object Retrieve(object value, CacheOptions options)
		{
			if (value != null)
			{
				try
				{
					return this.m_Delegate.ConvertToString(value);
				}
				catch (Exception ex)
				{
					throw new ProviderException("NumberValueCast", ex.Message);
				}
			}
			return DBNull.Value;
		}
	}

	/// <summary>
	/// Same as NumberCast, but upper-cases the converted text.
	/// </summary>
	internal sealed class Uuid2VarcharCast : IValueRetriever
	{
		private QueryCommand m_Delegate;
		public Uuid2VarcharCast(QueryCommand del)
		{
			this.m_Delegate = del;
		}

		public object Retrieve(object value, CacheOptions options)
		{
			if (value != null)
			{
				try
				{
					string val = m_Delegate.ConvertToString(value);
					return val.ToUpper();
				}
				catch (Exception ex)
				{
					throw new ProviderException("UUID2VarcharCast", ex.Message);
				}
			}
			return DBNull.Value;
		}
	}

	/// <summary>
	/// Converts to the numeric type stored at construction. A null input returns null, not DBNull
	/// as the string casts do.
	/// </summary>
	internal sealed class NumericCast : IValueRetriever
	{
		private ValueConverter m_Converter;
		private int m_TypeCode;
		public NumericCast(int typeCode)
		{
			m_Converter = new ValueConverter();
			m_TypeCode = typeCode;
		}

		public object Retrieve(object value, CacheOptions options)
		{
			if (value == null) return null;

			// ValueCastFactory passes only the types handled below; any other code throws.
			switch ((DbType)m_TypeCode)
			{
				case DbType.Int32:
					return m_Converter.ToInt32(value, 0);
				case DbType.Int64:
					return m_Converter.ToInt64(value, 0L);
				case DbType.SByte:
					return m_Converter.ToSByte(value, 0);
				case DbType.Int16:
					return m_Converter.ToInt16(value, 0);
				case DbType.Single:
					return m_Converter.ToSingle(value, 0f);
				case DbType.Double:
					return m_Converter.ToDouble(value, 0d);
				case DbType.Decimal:
				case DbType.VarNumeric:
					return m_Converter.ToDecimal(value, 0m);
				default:
					throw new ProviderException("NumericValueCast", "The column type() is not the same as the object type(" + value.GetType().Name + ")");
			}
		}
	}
}

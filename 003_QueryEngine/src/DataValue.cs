/*
 * Wraps one raw value with a numeric type code, a resolved ParameterDirection2 kind, an optional
 * culture and an optional format list. GetInt, GetDouble, GetBool and GetObject all parse
 * GetText(null). A DateTimeValue is formatted with the first format when one is given. One shared
 * null value is built in the static constructor.
 */
using System;
namespace QueryEngine
{
	internal class DataValue : IValueHolder
	{
		protected int typeCode;

		protected ParameterDirection2 dataType;

		protected object value;

		protected System.Globalization.CultureInfo culture;

		private DateTimeValue cachedDateTime;

		private string[] formats;

		private static DataValue nullValue;

		public DataValue(ParameterDirection2 kind, string text) : this(kind, text, null)
		{
		}

		/// <summary>
		/// Kinds map to code 8 for Number, 3 for Boolean and 16 for everything else, the same codes
		/// that ResolveDataType maps back to those kinds.
		/// </summary>
		public DataValue(ParameterDirection2 kind, string text, System.Globalization.CultureInfo cultureInfo)
		{
			dataType = kind;
			if (kind == ParameterDirection2.Number)
			{
				typeCode = 8;
			}
			else if (kind == ParameterDirection2.Boolean)
			{
				typeCode = 3;
			}
			else
			{
				typeCode = 16;
			}
			value = text;
			culture = cultureInfo;
			formats = null;
		}

		public DataValue(int code, object data, string[] formatList)
		{
			typeCode = code;
			// The kind comes from the code, except that a null or DBNull value resolves to Null.
			dataType = ResolveDataType(code, data);
			value = data;
			formats = formatList;
		}

		private DataValue()
		{
		}

		public int GetTypeCode()
		{
			return typeCode;
		}

		public ParameterDirection2 GetDataType()
		{
			return dataType;
		}

		public System.Globalization.CultureInfo GetCulture()
		{
			return culture;
		}

		public object GetRawValue()
		{
			return value;
		}

		public virtual string GetText(string defaultValue)
		{
			if (value != null)
			{
				if (formats != null && formats.Length > 0 && value is DateTimeValue)
				{
					return ((DateTimeValue)value).Af(formats[0]);
				}
				return value.ToString();
			}
			return defaultValue;
		}

		/// <summary>
		/// A non-null value that is neither a DateTimeValue nor a string also returns defaultValue.
		/// A string with formats is first parsed by DateTimeValue.j and then formatted with
		/// formats[0].
		/// </summary>
		public virtual string GetFormattedText(string defaultValue, bool flag)
		{
			if (value != null)
			{
				if (formats != null && formats.Length > 0 && value is DateTimeValue)
				{
					return ((DateTimeValue)value).w(formats[0], flag);
				}
				if (value is string)
				{
					if (formats != null && formats.Length > 0)
					{
						return DateTimeValue.j((string)value).w(formats[0], flag);
					}
					return (string)value;
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The parsed date is cached after the first success. When MetadataHelper.Hs flags the
		/// text, defaultValue is returned and nothing is cached, so the next call parses again.
		/// </summary>
		public DateTimeValue GetCachedText(DateTimeValue defaultValue)
		{
			if (cachedDateTime == null)
			{
				string text = GetText(null);
				if (!MetadataHelper.Hs(text))
				{
					cachedDateTime = DateTimeValue.j(text);
				}
				else
				{
					return defaultValue;
				}
			}
			return cachedDateTime;
		}

		public int GetInt(int defaultValue)
		{
			return MetadataHelper.K(GetText(null), defaultValue, culture);
		}

		public double GetDouble(double defaultValue)
		{
			return MetadataHelper.E(GetText(null), defaultValue, culture);
		}

		/// <summary>
		/// If MetadataHelper.HO throws, the text is parsed as a double with 0.0 as the fallback, so
		/// the call does not fail.
		/// </summary>
		public object GetObject(object defaultValue)
		{
			string text = GetText(null);
			if (text == null)
			{
				return defaultValue;
			}
			try
			{
				return MetadataHelper.HO(text);
			}
			catch (global::System.Exception)
			{
				return MetadataHelper.E(text, 0.0, culture);
			}
		}

		public bool GetBool(bool defaultValue)
		{
			return MetadataHelper.B(GetText(null), defaultValue);
		}

		public static DataValue GetNullValue()
		{
			return nullValue;
		}

		private static ParameterDirection2 ResolveDataType(int code, object data)
		{
			if (data == null)
			{
				return ParameterDirection2.Null;
			}
			if (global::System.DBNull.Value.Equals(data))
			{
				return ParameterDirection2.Null;
			}
			switch (code)
			{
			case 16:
				return ParameterDirection2.String;
			case 3:
				return ParameterDirection2.Boolean;
			case 2:
			case 7:
			case 8:
			case 10:
			case 11:
			case 12:
			case 15:
				return ParameterDirection2.Number;
			case 5:
			case 6:
			case 17:
				return ParameterDirection2.Date;
			default:
				return ParameterDirection2.Unknown;
			}
		}

		public object Clone()
		{
			DataValue obj = new DataValue();
			obj.CopyFrom(this);
			return obj;
		}

		protected void CopyFrom(DataValue obj)
		{
			typeCode = obj.typeCode;
			dataType = obj.dataType;
			value = obj.value;
			// The cached date is rebuilt as a new DateTimeValue, so the copies don't share it. The
			// value and the formats array stay shared references.
			cachedDateTime = ((obj.cachedDateTime != null) ? new DateTimeValue(obj.cachedDateTime.o()) : null);
			formats = obj.formats;
			culture = obj.culture;
		}

		static DataValue()
		{
			// Built through the kind constructor, so it reports kind Null but type code 16 and
			// text "NULL".
			nullValue = new DataValue(ParameterDirection2.Null, "NULL");
		}
	}
}

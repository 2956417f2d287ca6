/*
 * Turns a column's type code plus its reported size, precision and scale into a ColumnMapping,
 * where -1 (or null before conversion) means the value was not reported. An instance built with a
 * connection reads its size, precision and key limits and the UUID flag from connection settings.
 * An instance built with null holds one default mapping per type, and the resolvers read those
 * through the static Default whenever nothing relevant was reported. ResolveDescriptor, reached
 * through ResolveFromObjects, throws when a type needs a missing value; ResolveFromObjectsVariant
 * fills such gaps from GetDefaultColumnSize, GetDefaultPrecision and GetDefaultScale instead. Each
 * instance caches the first explicit mapping per type and returns it again when later values
 * match.
 */
using System;
using System.Data.Common;

namespace QueryEngine
{
	internal abstract class DataTypeMapper2
	{
		/// <summary>
		/// Source of fallback mappings. Resolver branches that see nothing reported return or read
		/// one of Default's per-type fields, so Default must be an instance whose fields the
		/// null-connection constructor filled; otherwise those branches return null or throw a
		/// NullReferenceException.
		/// </summary>
		protected internal static DataTypeMapper2 Default = null;

		/// <summary>
		/// Per-type mapping fields. On a connection-built instance they start null, and the first
		/// resolve of a type that carries explicit values sets one. Later requests with the same
		/// values get that same object back; any other values get a fresh ColumnMapping and leave
		/// the field unchanged.
		/// </summary>
		private ColumnMapping booleanType = null;

		private ColumnMapping smallIntType = null;

		private ColumnMapping intType = null;

		private ColumnMapping bigIntType = null;

		private ColumnMapping realType = null;

		private ColumnMapping doubleType = null;

		private ColumnMapping decimalType = null;

		private ColumnMapping tinyIntType = null;

		private ColumnMapping timeType = null;

		private ColumnMapping dateType = null;

		private ColumnMapping timestampType = null;

		private ColumnMapping stringType = null;

		private ColumnMapping keyStringType = null;

		private ColumnMapping binaryType = null;

		/// <summary>
		/// GetSetting yields -1 when its parse throws, and the resolvers test these fields against
		/// -1 to decide whether a setting applies at all.
		/// </summary>
		protected internal int DefaultColumnSize;

		protected internal int BooleanColumnSize;

		protected internal int DateTimeColumnSize;

		protected internal int DateColumnSize;

		protected internal int TimeColumnSize;

		protected internal int DefaultDecimalPrecision;

		protected internal int DefaultDecimalScale;

		protected internal int DefaultTimestampScale;

		/// <summary>
		/// GetKeyColumnSize turns -1 here into a key string limit of 255.
		/// </summary>
		protected internal int MaxKeyColumnSize;

		/// <summary>
		/// Upper bound on string column sizes, where -1 means no bound; the constructor maps a
		/// setting of 0 to -1.
		/// </summary>
		protected internal int MaximumColumnSize;

		/// <summary>
		/// Caps precision for types 7, 8 and 15 and, through GetPrecisionLimit, the scale of type
		/// 7; -1 disables every one of these caps.
		/// </summary>
		protected internal int MaxPrecision;

		protected internal int DefaultDecimalDisplaySize;

		/// <summary>
		/// Set when the ignoretypes setting names UUID or uniqueidentifier; type 9 then resolves to
		/// a type-16 mapping of size 32.
		/// </summary>
		private bool ignoreUuid = false;

		public abstract int CreateDescriptor(int dataType, int size, bool isKey);

		/// <summary>
		/// Supplied by the subclass. It fills a missing precision in the resolvers and seeds the
		/// precision of the default mappings built by the null-connection constructor.
		/// </summary>
		protected internal abstract int GetDefaultPrecision(int dataType);

		/// <summary>
		/// Supplied by the subclass; fills a missing scale and seeds the scale of the default
		/// decimal, time and timestamp mappings.
		/// </summary>
		protected internal abstract int GetDefaultScale(int dataType);

		/// <summary>
		/// Two modes. With a connection it reads limits from settings and leaves every per-type
		/// field null. With null it builds the default mappings that the resolvers read through
		/// Default, and its int settings stay at 0, not -1.
		/// </summary>
		protected internal DataTypeMapper2(DataConnection connection)
		{
			if (connection != null)
			{
				this.MaximumColumnSize = this.GetSetting(connection, "MaximumColumnSize");
				// A setting of 0 means no limit, so it is turned into -1 and string sizes are then
				// never capped by it.
				if (this.MaximumColumnSize == 0)
				{
					this.MaximumColumnSize = -1;
				}
				this.DefaultColumnSize = this.GetSetting(connection, "defaultcolumnsize");
				// Keeps the default string size within the maximum: a maximum of 1000 and a
				// default of 4000 give 1000. A default of -1 is below any positive maximum and
				// stays -1.
				if ((this.MaximumColumnSize != -1) && (this.MaximumColumnSize < this.DefaultColumnSize))
				{
					this.DefaultColumnSize = this.MaximumColumnSize;
				}
				this.DefaultDecimalPrecision = this.GetSetting(connection, "defaultdecimalprecision");
				this.DefaultDecimalScale = this.GetSetting(connection, "defaultdecimalscale");
				this.DefaultTimestampScale = this.GetSetting(connection, "defaulttimestampscale");
				this.BooleanColumnSize = this.GetSetting(connection, "booleancolumnsize");
				this.DateTimeColumnSize = this.GetSetting(connection, "datetimecolumnsize");
				this.DateColumnSize = this.GetSetting(connection, "datecolumnsize");
				this.TimeColumnSize = this.GetSetting(connection, "timecolumnsize");
				// This is the only setting read with a fallback other than -1: 28 goes to Qj in
				// place of -1, though a thrown parse error still gives -1 and disables the
				// precision caps.
				this.MaxPrecision = this.GetSetting(connection, "maxprecision", 28);
				// If the named setting yields -1, the value comes from the connection's GV under
				// SettingKey.MaxKeyColumnSize, which itself falls back to -1.
				if ((this.MaxKeyColumnSize = this.GetSetting(connection, "MaxKeyColumnSize")) == -1)
				{
					this.MaxKeyColumnSize = connection.GV(SettingKey.MaxKeyColumnSize, -1);
				}
				this.DefaultDecimalDisplaySize = this.GetSetting(connection, "defaultdecimaldisplaysize");
				// ignoretypes is split on commas. The loop stops at the first entry matching
				// either UUID name, since one match is enough to set the flag.
				string value = connection.Hb("ignoretypes");
				if (!StringUtil.yv(value))
				{
					string[] array = StringUtil.Ag(value, ',');
					int i = 0;
					while (i < array.Length)
					{
						if (StringUtil.Qn(array[i], "UUID") || StringUtil.Qn(array[i], "uniqueidentifier"))
						{
							this.ignoreUuid = true;
							break;
						}
						i++;
					}
				}
			}
			else
			{
				// Default mappings. Their sizes equal GetDefaultColumnSize for the same codes;
				// type 16 is absent there and falls to 2000, matching stringType, while the key
				// variant uses 255, matching GetKeyColumnSize.
				this.booleanType = new ColumnMapping(2, 1, this.GetDefaultPrecision(2), 0);
				this.smallIntType = new ColumnMapping(10, 2, this.GetDefaultPrecision(10), 0);
				this.intType = new ColumnMapping(11, 4, this.GetDefaultPrecision(11), 0);
				this.bigIntType = new ColumnMapping(12, 8, this.GetDefaultPrecision(12), 0);
				this.realType = new ColumnMapping(15, 4, this.GetDefaultPrecision(15), 0);
				this.doubleType = new ColumnMapping(8, 8, this.GetDefaultPrecision(8), 0);
				// Decimal is the only default mapping that takes both its precision and its scale
				// from the subclass.
				this.decimalType = new ColumnMapping(7, 17, this.GetDefaultPrecision(7), this.GetDefaultScale(7));
				this.tinyIntType = new ColumnMapping(3, 1, this.GetDefaultPrecision(3), 0);
				this.timeType = new ColumnMapping(17, 5, 0, this.GetDefaultScale(17));
				this.dateType = new ColumnMapping(5, 3, 0, 0);
				this.timestampType = new ColumnMapping(6, 8, 0, this.GetDefaultScale(6));
				this.stringType = new ColumnMapping(16, 2000, 0, 0);
				this.keyStringType = new ColumnMapping(16, 255, 0, 0);
				this.binaryType = new ColumnMapping(1, 2000, 0, 0);
			}
		}

		/// <summary>
		/// Each object goes through ConvertToInt (null becomes -1) before the strict rules of
		/// ResolveDescriptor apply, so a missing value that a type requires throws.
		/// </summary>
		public ColumnMapping ResolveFromObjects(int dataType, object columnSizeValue, object precisionValue, object scaleValue, bool isKey)
		{
			int num = DataTypeMapper2.ConvertToInt(columnSizeValue);
			int num2 = DataTypeMapper2.ConvertToInt(precisionValue);
			int num3 = DataTypeMapper2.ConvertToInt(scaleValue);
			ColumnMapping result = this.ResolveDescriptor(dataType, num, num2, num3, isKey);
			return result;
		}

		/// <summary>
		/// Strict resolver. For most types, when every value relevant to the type is -1, Default's
		/// mapping is returned. When some are reported, required ones are checked by the Check
		/// methods, which throw on -1, and the rest are filled from the GetDefault methods before
		/// the per-instance cache is consulted.
		/// </summary>
		public ColumnMapping ResolveDescriptor(int dataType, int columnSize, int precision, int scale, bool isKey)
		{
			ColumnMapping result;
			switch (dataType)
			{
			case 1:
				if (columnSize == -1)
				{
					result = DataTypeMapper2.Default.binaryType;
				}
				else
				{
					DataTypeMapper2.CheckColumnSize(columnSize, dataType);
					// The first explicit binary size becomes the cached mapping. Sizes 100 then
					// 100 return one object; a later 200 gets a new one each time.
					if (this.binaryType == null)
					{
						this.binaryType = new ColumnMapping(dataType, columnSize, 0, 0);
					}
					if (this.binaryType.P == columnSize)
					{
						result = this.binaryType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				break;
			case 2:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.booleanType;
				}
				else
				{
					// A reported size without a precision throws here; a precision without a size
					// gets size 1 from GetDefaultColumnSize.
					DataTypeMapper2.CheckPrecision(precision, dataType);
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.booleanType == null)
					{
						this.booleanType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.booleanType.P == columnSize && this.booleanType.n == precision)
					{
						result = this.booleanType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 3:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.tinyIntType;
				}
				else
				{
					// This is the reverse of type 2: the size is required and a missing precision
					// comes from GetDefaultPrecision.
					DataTypeMapper2.CheckColumnSize(columnSize, dataType);
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (this.tinyIntType == null)
					{
						this.tinyIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.tinyIntType.P == columnSize && this.tinyIntType.n == precision)
					{
						result = this.tinyIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 5:
				if (columnSize == -1 && scale == -1)
				{
					result = DataTypeMapper2.Default.dateType;
				}
				else
				{
					// Date requires a size once anything is reported; a missing scale comes from
					// GetDefaultScale.
					DataTypeMapper2.CheckColumnSize(columnSize, dataType);
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
					if (this.dateType == null)
					{
						this.dateType = new ColumnMapping(dataType, columnSize, 0, scale);
					}
					if (this.dateType.P == columnSize && this.dateType.k == scale)
					{
						result = this.dateType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, scale);
					}
				}
				break;
			case 6:
				// With nothing reported, a DefaultTimestampScale of 0 or more puts that scale on
				// Default's size and falls through to the cache path; otherwise Default's mapping
				// is returned unchanged. Example: a setting of 3 gives Default's size with scale
				// 3.
				if (columnSize == -1 && scale == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.timestampType;
					if (this.DefaultTimestampScale > -1)
					{
						columnSize = defaults.P;
						scale = this.DefaultTimestampScale;
					}
					else
					{
						result = DataTypeMapper2.Default.timestampType;
						break;
					}
				}
				// Reached with a reported size or scale, or with the forced scale above. A size
				// without a scale throws; a scale without a size gets size 8.
				DataTypeMapper2.CheckScale(scale, dataType);
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.timestampType == null)
				{
					this.timestampType = new ColumnMapping(dataType, columnSize, 0, scale);
				}
				// Timestamps are cached on both size and scale, so scales 3 and 6 at the same size
				// yield distinct objects.
				if (this.timestampType.P == columnSize && this.timestampType.k == scale)
				{
					result = this.timestampType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, 0, scale);
				}
				break;
			case 7:
				// With nothing reported, the connection's decimal defaults replace Default's
				// values only when set and different. Example: DefaultDecimalPrecision 38 against
				// a Default precision of 18 sets precision 38, and scale stays -1 unless
				// DefaultDecimalScale differs. If anything was replaced, the remaining -1 gaps are
				// filled below, the size becoming 17.
				if (columnSize == -1 && precision == -1 && scale == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.decimalType;
					if (this.DefaultDecimalPrecision > -1 && defaults.n != this.DefaultDecimalPrecision)
					{
						precision = this.DefaultDecimalPrecision;
					}
					if (this.DefaultDecimalScale > -1 && defaults.k != this.DefaultDecimalScale)
					{
						scale = this.DefaultDecimalScale;
					}
					// This sets precision to MaxPrecision whenever Default's own precision exceeds
					// it, replacing any DefaultDecimalPrecision chosen just above.
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						precision = this.MaxPrecision;
					}
					// Nothing was replaced, so Default's decimal mapping is returned as is.
					if (columnSize == -1 && precision == -1 && scale == -1)
					{
						result = defaults;
						break;
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
				}
				// Once values are reported, both precision and scale are required; a reported size
				// alone throws.
				DataTypeMapper2.CheckPrecisionAndScale(precision, scale, dataType);
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				// Example: MaxPrecision 28 with the 38 chosen above gives precision 28.
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				// Scale is capped by the same MaxPrecision used for precision. With MaxPrecision
				// 28, a reported scale of 30 becomes 28. When MaxPrecision is -1 the scale is
				// left uncapped.
				if (this.MaxPrecision != -1 && scale > this.GetPrecisionLimit(dataType))
				{
					scale = this.GetPrecisionLimit(dataType);
				}
				// The cache compares all three values, so decimals that differ only in scale get
				// separate objects.
				if (this.decimalType == null)
				{
					this.decimalType = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				if (this.decimalType.P == columnSize && this.decimalType.n == precision && this.decimalType.k == scale)
				{
					result = this.decimalType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				break;
			case 8:
				if (columnSize == -1 && precision == -1)
				{
					// Default's mapping is kept unless MaxPrecision is set and below its
					// precision. In that case Default's size is paired with MaxPrecision, and the
					// path below builds or reuses the capped mapping.
					ColumnMapping defaults = DataTypeMapper2.Default.doubleType;
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						columnSize = defaults.P;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaults;
						break;
					}
				}
				// A reported size without a precision throws; a precision without a size gets 8.
				DataTypeMapper2.CheckPrecision(precision, dataType);
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				if (this.doubleType == null)
				{
					this.doubleType = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				if (this.doubleType.P == columnSize && this.doubleType.n == precision)
				{
					result = this.doubleType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				break;
			case 9:
				// Type 9 is never cached: each call allocates either the type-16, size-32
				// substitute or a mapping with gaps filled from the GetDefault methods, and no
				// value is checked.
				if (this.ignoreUuid)
				{
					result = new ColumnMapping(16, 32, 0, 0);
				}
				else
				{
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
					result = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				break;
			case 10:
				if (columnSize == -1 && precision == -1)
				{
					// Types 10, 11 and 12 share one pattern. Nothing reported returns Default's
					// mapping, a reported size without a precision throws, and a precision without
					// a size gets 2, 4 or 8 respectively.
					result = DataTypeMapper2.Default.smallIntType;
				}
				else
				{
					DataTypeMapper2.CheckPrecision(precision, dataType);
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.smallIntType == null)
					{
						this.smallIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.smallIntType.P == columnSize && this.smallIntType.n == precision)
					{
						result = this.smallIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 11:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.intType;
				}
				else
				{
					DataTypeMapper2.CheckPrecision(precision, dataType);
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.intType == null)
					{
						this.intType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.intType.P == columnSize && this.intType.n == precision)
					{
						result = this.intType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 12:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.bigIntType;
				}
				else
				{
					DataTypeMapper2.CheckPrecision(precision, dataType);
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.bigIntType == null)
					{
						this.bigIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.bigIntType.P == columnSize && this.bigIntType.n == precision)
					{
						result = this.bigIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 15:
				if (columnSize == -1 && precision == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.realType;
					// Same MaxPrecision substitution as type 8, measured against Default's real
					// mapping.
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						columnSize = defaults.P;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaults;
						break;
					}
				}
				DataTypeMapper2.CheckPrecision(precision, dataType);
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				if (this.realType == null)
				{
					this.realType = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				if (this.realType.P == columnSize && this.realType.n == precision)
				{
					result = this.realType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				break;
			case 16:
			{
				// Key strings are limited to MaxKeyColumnSize, or to 255 when that is -1.
				int keyColumnSize = this.GetKeyColumnSize();
				if (columnSize != -1)
				{
					DataTypeMapper2.CheckColumnSize(columnSize, dataType);
					// A reported size is capped by MaximumColumnSize first, then by the key limit
					// for keys. Example: 4000 with a maximum of 2000 and no key setting gives
					// 2000, or 255 for a key.
					if (this.MaximumColumnSize != -1 && this.MaximumColumnSize < columnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					// Keys and non-keys have separate cache fields, so a key size never becomes
					// the cached plain string mapping.
					if (isKey)
					{
						if (columnSize > keyColumnSize)
						{
							columnSize = keyColumnSize;
						}
						if (this.keyStringType == null)
						{
							this.keyStringType = new ColumnMapping(dataType, columnSize, 0, 0);
						}
						if (this.keyStringType.P == columnSize)
						{
							result = this.keyStringType;
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
					else
					{
						if (this.stringType == null)
						{
							this.stringType = new ColumnMapping(dataType, columnSize, 0, 0);
						}
						if (this.stringType.P == columnSize)
						{
							result = this.stringType;
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
				}
				else if (this.DefaultColumnSize != -1)
				{
					// No reported size but a configured default. This branch never touches the
					// per-instance cache: it returns a new mapping each call, except when a key is
					// cut to a limit equal to Default's key size.
					columnSize = this.DefaultColumnSize;
					if (this.MaximumColumnSize != -1 && columnSize > this.MaximumColumnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					if (isKey)
					{
						if (columnSize > keyColumnSize)
						{
							// Example: a default of 4000, a key limit of 255 and a Default key
							// size of 255 return Default's mapping; a key limit of 100 builds a
							// new size-100 mapping.
							if (DataTypeMapper2.Default.keyStringType.P == keyColumnSize)
							{
								result = DataTypeMapper2.Default.keyStringType;
							}
							else
							{
								result = new ColumnMapping(dataType, keyColumnSize, 0, 0);
							}
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				else if (isKey)
				{
					// No default configured: a key uses MaxKeyColumnSize, or Default's key size
					// when that is -1, capped by MaximumColumnSize, and reuses Default's mapping
					// while the size still matches it.
					columnSize = ((this.MaxKeyColumnSize == -1) ? DataTypeMapper2.Default.keyStringType.P : this.MaxKeyColumnSize);
					if (this.MaximumColumnSize != -1 && columnSize > this.MaximumColumnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					if (columnSize == DataTypeMapper2.Default.keyStringType.P)
					{
						result = DataTypeMapper2.Default.keyStringType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				else if (this.MaximumColumnSize != -1 && DataTypeMapper2.Default.stringType.P > this.MaximumColumnSize)
				{
					// For a non-key with nothing configured, Default's string mapping applies
					// unless MaximumColumnSize is below its size. Example: a maximum of 1000
					// against 2000 gives a new size-1000 mapping.
					result = new ColumnMapping(dataType, this.MaximumColumnSize, 0, 0);
				}
				else
				{
					result = DataTypeMapper2.Default.stringType;
				}
				break;
			}
			case 17:
				if (columnSize == -1 && scale == -1)
				{
					result = DataTypeMapper2.Default.timeType;
				}
				else
				{
					// Time requires a scale once anything is reported; a missing size gets 5.
					DataTypeMapper2.CheckScale(scale, dataType);
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.timeType == null)
					{
						this.timeType = new ColumnMapping(dataType, columnSize, 0, scale);
					}
					if (this.timeType.P == columnSize && this.timeType.k == scale)
					{
						result = this.timeType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, scale);
					}
				}
				break;
			default:
				// Unlisted type codes are resolved without checks: gaps come from the GetDefault
				// methods, the size falls to 2000 through GetDefaultColumnSize, and every call
				// returns a new mapping.
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (precision == -1)
				{
					precision = this.GetDefaultPrecision(dataType);
				}
				if (scale == -1)
				{
					scale = this.GetDefaultScale(dataType);
				}
				result = new ColumnMapping(dataType, columnSize, precision, scale);
				break;
			}
			return result;
		}

		/// <summary>
		/// Lenient twin of ResolveDescriptor, with the same branches, caps and caching but no Check
		/// calls. A reported value without its companion therefore gets its gaps filled from the
		/// GetDefault methods instead of throwing.
		/// </summary>
		public ColumnMapping ResolveFromObjectsVariant(int dataType, object columnSizeValue, object precisionValue, object scaleValue, bool isKey)
		{
			int columnSize = DataTypeMapper2.ConvertToInt(columnSizeValue);
			int precision = DataTypeMapper2.ConvertToInt(precisionValue);
			int scale = DataTypeMapper2.ConvertToInt(scaleValue);
			ColumnMapping result;
			switch (dataType)
			{
			case 1:
				if (columnSize == -1)
				{
					result = DataTypeMapper2.Default.binaryType;
				}
				else
				{
					if (this.binaryType == null)
					{
						this.binaryType = new ColumnMapping(dataType, columnSize, 0, 0);
					}
					if (this.binaryType.P == columnSize)
					{
						result = this.binaryType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				break;
			case 2:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.booleanType;
				}
				else
				{
					// Example: size 1 with no precision takes GetDefaultPrecision(2) here, where
					// the strict resolver would throw.
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.booleanType == null)
					{
						this.booleanType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.booleanType.P == columnSize && this.booleanType.n == precision)
					{
						result = this.booleanType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 3:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.tinyIntType;
				}
				else
				{
					// A reported precision without a size gets size 1 rather than throwing.
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (this.tinyIntType == null)
					{
						this.tinyIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.tinyIntType.P == columnSize && this.tinyIntType.n == precision)
					{
						result = this.tinyIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 5:
				if (columnSize == -1 && scale == -1)
				{
					result = DataTypeMapper2.Default.dateType;
				}
				else
				{
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
					if (this.dateType == null)
					{
						this.dateType = new ColumnMapping(dataType, columnSize, 0, scale);
					}
					if (this.dateType.P == columnSize && this.dateType.k == scale)
					{
						result = this.dateType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, scale);
					}
				}
				break;
			case 6:
				if (columnSize == -1 && scale == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.timestampType;
					if (this.DefaultTimestampScale > -1)
					{
						columnSize = defaults.P;
						scale = this.DefaultTimestampScale;
					}
					else
					{
						result = DataTypeMapper2.Default.timestampType;
						break;
					}
				}
				// A reported size with no scale takes GetDefaultScale(6) instead of throwing.
				if (scale == -1)
				{
					scale = this.GetDefaultScale(dataType);
				}
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.timestampType == null)
				{
					this.timestampType = new ColumnMapping(dataType, columnSize, 0, scale);
				}
				if (this.timestampType.P == columnSize && this.timestampType.k == scale)
				{
					result = this.timestampType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, 0, scale);
				}
				break;
			case 7:
				if (columnSize == -1 && precision == -1 && scale == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.decimalType;
					if (this.DefaultDecimalPrecision > -1 && defaults.n != this.DefaultDecimalPrecision)
					{
						precision = this.DefaultDecimalPrecision;
					}
					if (this.DefaultDecimalScale > -1 && defaults.k != this.DefaultDecimalScale)
					{
						scale = this.DefaultDecimalScale;
					}
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						precision = this.MaxPrecision;
					}
					if (columnSize == -1 && precision == -1 && scale == -1)
					{
						result = defaults;
						break;
					}
				}
				// Decimal gaps, whether left by a partial report or by the overrides above, all
				// come from the GetDefault methods, so a reported size alone is accepted.
				if (precision == -1)
				{
					precision = this.GetDefaultPrecision(dataType);
				}
				if (scale == -1)
				{
					scale = this.GetDefaultScale(dataType);
				}
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				// The same scale cap as the strict resolver. A MaxPrecision of -1 leaves the
				// scale uncapped.
				if (this.MaxPrecision != -1 && scale > this.GetPrecisionLimit(dataType))
				{
					scale = this.GetPrecisionLimit(dataType);
				}
				if (this.decimalType == null)
				{
					this.decimalType = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				if (this.decimalType.P == columnSize && this.decimalType.n == precision && this.decimalType.k == scale)
				{
					result = this.decimalType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				break;
			case 8:
				if (columnSize == -1 && precision == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.doubleType;
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						columnSize = defaults.P;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaults;
						break;
					}
				}
				// Same MaxPrecision substitution as the strict resolver, followed by gap filling
				// instead of a precision check.
				if (precision == -1)
				{
					precision = this.GetDefaultPrecision(dataType);
				}
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				if (this.doubleType == null)
				{
					this.doubleType = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				if (this.doubleType.P == columnSize && this.doubleType.n == precision)
				{
					result = this.doubleType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				break;
			case 9:
				if (this.ignoreUuid)
				{
					result = new ColumnMapping(16, 32, 0, 0);
				}
				else
				{
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
					result = new ColumnMapping(dataType, columnSize, precision, scale);
				}
				break;
			case 10:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.smallIntType;
				}
				else
				{
					// A reported size without precision is accepted here and given the subclass
					// default precision.
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.smallIntType == null)
					{
						this.smallIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.smallIntType.P == columnSize && this.smallIntType.n == precision)
					{
						result = this.smallIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 11:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.intType;
				}
				else
				{
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.intType == null)
					{
						this.intType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.intType.P == columnSize && this.intType.n == precision)
					{
						result = this.intType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 12:
				if (columnSize == -1 && precision == -1)
				{
					result = DataTypeMapper2.Default.bigIntType;
				}
				else
				{
					if (precision == -1)
					{
						precision = this.GetDefaultPrecision(dataType);
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.bigIntType == null)
					{
						this.bigIntType = new ColumnMapping(dataType, columnSize, precision, 0);
					}
					if (this.bigIntType.P == columnSize && this.bigIntType.n == precision)
					{
						result = this.bigIntType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, precision, 0);
					}
				}
				break;
			case 15:
				if (columnSize == -1 && precision == -1)
				{
					ColumnMapping defaults = DataTypeMapper2.Default.realType;
					if (this.MaxPrecision != -1 && defaults.n > this.MaxPrecision)
					{
						columnSize = defaults.P;
						precision = this.MaxPrecision;
					}
					else
					{
						result = defaults;
						break;
					}
				}
				if (precision == -1)
				{
					precision = this.GetDefaultPrecision(dataType);
				}
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (this.MaxPrecision != -1 && precision > this.MaxPrecision)
				{
					precision = this.MaxPrecision;
				}
				if (this.realType == null)
				{
					this.realType = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				if (this.realType.P == columnSize && this.realType.n == precision)
				{
					result = this.realType;
				}
				else
				{
					result = new ColumnMapping(dataType, columnSize, precision, 0);
				}
				break;
			case 16:
			{
				// String resolution matches the strict path exactly, since that path's only check
				// sits where the size is already known.
				int keyColumnSize = this.GetKeyColumnSize();
				if (columnSize != -1)
				{
					if (this.MaximumColumnSize != -1 && this.MaximumColumnSize < columnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					if (isKey)
					{
						if (columnSize > keyColumnSize)
						{
							columnSize = keyColumnSize;
						}
						if (this.keyStringType == null)
						{
							this.keyStringType = new ColumnMapping(dataType, columnSize, 0, 0);
						}
						if (this.keyStringType.P == columnSize)
						{
							result = this.keyStringType;
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
					else
					{
						if (this.stringType == null)
						{
							this.stringType = new ColumnMapping(dataType, columnSize, 0, 0);
						}
						if (this.stringType.P == columnSize)
						{
							result = this.stringType;
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
				}
				else if (this.DefaultColumnSize != -1)
				{
					columnSize = this.DefaultColumnSize;
					if (this.MaximumColumnSize != -1 && columnSize > this.MaximumColumnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					if (isKey)
					{
						if (columnSize > keyColumnSize)
						{
							if (DataTypeMapper2.Default.keyStringType.P == keyColumnSize)
							{
								result = DataTypeMapper2.Default.keyStringType;
							}
							else
							{
								result = new ColumnMapping(dataType, keyColumnSize, 0, 0);
							}
						}
						else
						{
							result = new ColumnMapping(dataType, columnSize, 0, 0);
						}
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				else if (isKey)
				{
					columnSize = ((this.MaxKeyColumnSize == -1) ? DataTypeMapper2.Default.keyStringType.P : this.MaxKeyColumnSize);
					if (this.MaximumColumnSize != -1 && columnSize > this.MaximumColumnSize)
					{
						columnSize = this.MaximumColumnSize;
					}
					if (columnSize == DataTypeMapper2.Default.keyStringType.P)
					{
						result = DataTypeMapper2.Default.keyStringType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, 0);
					}
				}
				else if (this.MaximumColumnSize != -1 && DataTypeMapper2.Default.stringType.P > this.MaximumColumnSize)
				{
					result = new ColumnMapping(dataType, this.MaximumColumnSize, 0, 0);
				}
				else
				{
					result = DataTypeMapper2.Default.stringType;
				}
				break;
			}
			case 17:
				if (columnSize == -1 && scale == -1)
				{
					result = DataTypeMapper2.Default.timeType;
				}
				else
				{
					// A missing scale is defaulted rather than required.
					if (scale == -1)
					{
						scale = this.GetDefaultScale(dataType);
					}
					if (columnSize == -1)
					{
						columnSize = this.GetDefaultColumnSize(dataType);
					}
					if (this.timeType == null)
					{
						this.timeType = new ColumnMapping(dataType, columnSize, 0, scale);
					}
					if (this.timeType.P == columnSize && this.timeType.k == scale)
					{
						result = this.timeType;
					}
					else
					{
						result = new ColumnMapping(dataType, columnSize, 0, scale);
					}
				}
				break;
			default:
				// Same lenient handling of unlisted codes as the strict resolver.
				if (columnSize == -1)
				{
					columnSize = this.GetDefaultColumnSize(dataType);
				}
				if (precision == -1)
				{
					precision = this.GetDefaultPrecision(dataType);
				}
				if (scale == -1)
				{
					scale = this.GetDefaultScale(dataType);
				}
				result = new ColumnMapping(dataType, columnSize, precision, scale);
				break;
			}
			return result;
		}

		/// <summary>
		/// Upper bound for a scale: MaxPrecision for type 7, otherwise the subclass default
		/// precision. The resolvers call it only for type 7 and only after checking that
		/// MaxPrecision is not -1.
		/// </summary>
		public int GetPrecisionLimit(int dataType)
		{
			int result;
			if (dataType == 7)
			{
				result = this.MaxPrecision;
			}
			else
			{
				result = this.GetDefaultPrecision(dataType);
			}
			return result;
		}

		/// <summary>
		/// Fallback sizes for a missing column size. Codes 7 and 21 share 17, and any unlisted
		/// code, including 9 and 16, gets 2000.
		/// </summary>
		protected internal int GetDefaultColumnSize(int dataType)
		{
			int result;
			switch (dataType)
			{
			case 1:
				result = 2000;
				break;
			case 2:
				result = 1;
				break;
			case 3:
				result = 1;
				break;
			case 5:
				result = 3;
				break;
			case 6:
				result = 8;
				break;
			case 7:
			case 21:
				result = 17;
				break;
			case 8:
				result = 8;
				break;
			case 10:
				result = 2;
				break;
			case 11:
				result = 4;
				break;
			case 12:
				result = 8;
				break;
			case 15:
				result = 4;
				break;
			case 17:
				result = 5;
				break;
			default:
				result = 2000;
				break;
			}
			return result;
		}

		protected internal int GetKeyColumnSize()
		{
			// Example: MaxKeyColumnSize -1 gives 255 and 100 gives 100; unlike MaximumColumnSize,
			// a setting of 0 is returned as 0.
			int num = (this.MaxKeyColumnSize == -1) ? 255 : this.MaxKeyColumnSize;
			return num;
		}

		/// <summary>
		/// Maps a boxed schema value to int, with -1 for null. int, short and byte are unboxed;
		/// strings go through StringUtil.Qj with -1 as fallback, and any exception is rethrown
		/// wrapped with its cause. Any other type, such as a boxed long or decimal, throws.
		/// </summary>
		private static int ConvertToInt(object value)
		{
			int result;
			if (value == null)
			{
				result = -1;
			}
			else if (value is int)
			{
				result = (int)value;
			}
			else if (value is string)
			{
				int num = -1;
				try
				{
					num = StringUtil.Qj((string)value, -1);
				}
				catch (System.Exception ex)
				{
					throw ErrorFactory.u("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex, new object[0]);
				}
				result = num;
			}
			else if (value is short)
			{
				result = (short)value;
			}
			else
			{
				if (!(value is byte))
				{
					throw ErrorFactory.q("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", new object[0]);
				}
				result = (byte)value;
			}
			return result;
		}

		/// <summary>
		/// Throws when the value is the -1 marker, naming the type through
		/// SchemaHelper.GetTypeName; the strict resolver uses it and the precision and scale checks
		/// below.
		/// </summary>
		private static void CheckColumnSize(int columnSize, int dataType)
		{
			if (columnSize == -1)
			{
				string empty = string.Empty;
				string format = "The provider doesn't specify the columnsize value for type '{0}'";
				object[] args = new object[]
				{
					SchemaHelper.GetTypeName(dataType)
				};
				throw ErrorFactory.q(empty, format, args);
			}
		}

		private static void CheckPrecision(int precision, int dataType)
		{
			if (precision == -1)
			{
				string empty = string.Empty;
				string format = "The provider doesn't specify the precision value for type '{0}'";
				object[] args = new object[]
				{
					SchemaHelper.GetTypeName(dataType)
				};
				throw ErrorFactory.q(empty, format, args);
			}
		}

		private static void CheckScale(int scale, int dataType)
		{
			if (scale == -1)
			{
				string empty = string.Empty;
				string format = "The provider doesn't specify the scale value for type '{0}'";
				object[] args = new object[]
				{
					SchemaHelper.GetTypeName(dataType)
				};
				throw ErrorFactory.q(empty, format, args);
			}
		}

		/// <summary>
		/// Precision is checked before scale, so when both are missing, the precision message is
		/// the one thrown.
		/// </summary>
		private static void CheckPrecisionAndScale(int precision, int scale, int dataType)
		{
			if (precision == -1)
			{
				string empty = string.Empty;
				string format = "The provider doesn't specify the precision value for type '{0}'";
				object[] args = new object[]
				{
					SchemaHelper.GetTypeName(dataType)
				};
				throw ErrorFactory.q(empty, format, args);
			}
			if (scale == -1)
			{
				string empty = string.Empty;
				string format = "The provider doesn't specify the scale value for type '{0}'";
				object[] args = new object[]
				{
					SchemaHelper.GetTypeName(dataType)
				};
				throw ErrorFactory.q(empty, format, args);
			}
		}

		/// <summary>
		/// Reads a connection setting through Hb and converts it with StringUtil.Qj; any exception
		/// during conversion gives -1, the value the fields use for not set.
		/// </summary>
		private int GetSetting(DataConnection connection, string name)
		{
			string text = connection.Hb(name);
			int result;
			try
			{
				result = StringUtil.Qj(text, -1);
			}
			catch (System.Exception)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Passes defaultValue to Qj, but an exception still yields -1, not defaultValue.
		/// </summary>
		private int GetSetting(DataConnection connection, string name, int defaultValue)
		{
			string text = connection.Hb(name);
			int result;
			try
			{
				result = StringUtil.Qj(text, defaultValue);
			}
			catch (System.Exception)
			{
				result = -1;
			}
			return result;
		}
	}
}

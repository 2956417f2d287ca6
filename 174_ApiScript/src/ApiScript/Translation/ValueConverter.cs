/*
 * Converts raw values read from reply documents into the value a caller asks for, guided by the
 * column definition and a numeric data type code. The cursor classes call ConvertValue with each
 * row value. ClientSettings holds the connection's DocumentMapper, which most branches use, and
 * Context gives access to flags such as LegacyGuidRepresentation and ConvertDateTimeToGmt.
 */
namespace ApiScript.Translation {
    using System;

        /**
	 * Base class converting values read from reply messages into column values.
	 */
    internal abstract class ValueConverter {
        protected internal readonly DateFormatter ClientSettings;

        /**
         * Settings of the connection.
         */
        protected internal readonly ConnectionSettings Context;

        /**
         * Constructor.
         */
        protected internal ValueConverter(ConnectionSettings settings) {
            ClientSettings = settings.DocumentMapper;
            this.Context = settings;
        }

        /**
         * Converts a value read from a reply message into the requested type.
         */
        protected internal object ConvertValue(ColumnDefinition column, int dataType, object value) {
            object result;
            // Null passes through unchanged for every data type.
            if (null == value) {
                result = value;
            } else {
                if (value is Int64Value) {
                    // Long values are converted without the type defined by the column.
                    var longValue = ((Int64Value)value).GetValue();

                    // Only data types 6 and 16 treat an Int64Value specially. For 6, a value below
                    // SharedHelpers.MinDateMillis yields null and any other value becomes a local
                    // date time; 16 yields text formatted with ClientSettings. Other types fall
                    // through with the Int64Value unchanged.
                    if (dataType == 6) {
                        if (longValue < SharedHelpers.MinDateMillis) {
                            result = null;
                            return result;
                        }
                        result = BsonDateTimeUtility.ToLocalDateTime(longValue);
                        return result;
                    } else if (dataType == 16) {
                        result = BsonDateTimeUtility.FormatDateTime(longValue, ClientSettings);
                        return result;
                    }
                }

                int sourceType = column.Q();
                // Other values are converted according to the type defined by the column.
                if (sourceType == 1) {
                    // With source type 1 the value must be a string unless data type 16 is
                    // requested, because the cast throws otherwise.
                    if (dataType == 16) {
                        result = value;
                    } else {
                        result = StringHelper.Jz((string)value);
                    }
                } else if (sourceType == 9) {
                    // The string value is turned into bytes here, so it must be a string.
                    byte[] bytes = StringHelper.Jz((string)value);
                    string binaryTypeName = CollectionSchemaBase.BsonTypeName(131);
                    // When either attribute names the BSON type returned for 131, the bytes are
                    // reordered according to LegacyGuidRepresentation before the Guid is built.
                    if (StringHelper.SY(binaryTypeName, column.Wx("__SOURCE_BSON_TYPE_NAME"))
                            || StringHelper.SY(binaryTypeName, column.Wx("other:datasourcedatatype"))) {
                        bytes = SharedHelpers.ReorderGuidBytes(bytes, this.Context.LegacyGuidRepresentation);
                    }
                    Guid guid = ClientSettings.d(bytes);
                    // Data type 16 gets the Guid passed through ClientSettings.IM; any other type
                    // gets the Guid itself.
                    if (dataType == 16) {
                        result = ClientSettings.IM((object)guid, null);
                    } else {
                        result = guid;
                    }
                } else {
                    // Each case passes a default typed like its target: false, (byte)0, (short)0,
                    // 0, 0L, 0.0f, 0.0, DECIMAL_ZERO or null. Unlisted codes return the value as
                    // read.
                    switch (dataType) {
                    case 3:
                        result = ClientSettings.Ia(value, false);
                        break;
                    case 14:
                        result = ClientSettings.IT(value, (byte)0);
                        break;
                    case 10:
                        result = ClientSettings.ID(value, (short)0);
                        break;

                    case 11:
                        result = ClientSettings.IV(value, 0);
                        break;
                    case 12:
                        result = ClientSettings.Iu(value, 0L);
                        break;

                    case 15:
                        result = ClientSettings.IZ(value, 0.0f);
                        break;
                    case 8:
                        result = ClientSettings.IY(value, 0.0);
                        break;
                    case 7:
                        result = ClientSettings.Oe(value, DECIMAL_ZERO);
                        break;
                    case 16:
                        result = ClientSettings.IM(value, null);
                        break;
                    default:
                        result = value;
                        break;
                    }
                }
            }
            return result;
        }

        /**
         * Default value for decimal conversions.
         */
        private static readonly Decimal DECIMAL_ZERO = new Decimal(0);
    }
}

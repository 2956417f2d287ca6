/*
 * Value reader, created per column, that parses literal text. Two type codes get special handling:
 * their effective type is taken from the column context.
 */
using System;
using System.Data.Common;

namespace Archiving {
  internal class LiteralBuilder : ValueReaderBase {
    /// <summary>
    /// The raw flag comes from the RawValues setting and defaults to false. Initialize receives the
    /// column together with the settings value and the connection value.
    /// </summary>
    public static LiteralBuilder Create(ConnectionBase2 connection, ColumnDefinition column) {
      if (connection == null) {
        throw new ArgumentException("Parameter conn is null");
      }
      DataValue settingsValue = GetSettingsValue(connection);
      DataValue connectionValue = GetConnectionValue(connection);
      LiteralBuilder builder = new LiteralBuilder();
      builder.SetRaw(connection.GetBoolSettingOr(ContextKey.RawValues, false));
      builder.Initialize(column, settingsValue, connectionValue);
      return builder;
    }

    /// <summary>
    /// For type codes 16 and 23, the target type is the context precision, mapped through
    /// ToUnsignedType when IsUnsigned is set. If that yields 1, 16 or 23, the text is returned
    /// unchanged. Otherwise it is parsed and then passed through the formatter, and a length of -1
    /// means the context rank is used as the size. Every other code is parsed directly, with no
    /// formatting.
    /// </summary>
    public override object ReadValue(string text, int typeCode, int length) {
      if (typeCode == 16 || typeCode == 23) {
        int num = Context.Precision();
        if (StringUtil.ToBool(Context.LookupValue("IsUnsigned"), false)) {
          num = TypeCodeMapper.ToUnsignedType(num);
        }
        if (num == 1) {
          return text;
        }
        if (num == 16 || num == 23) {
          return text;
        }
        int size = length;
        if (length == -1) {
          size = Context.Rank();
        }
        object value = Source.ParseValue(text, num, size);
        return Formatter.Format(value);
      }
      return Source.ParseValue(text, typeCode, length);
    }
  }
}

/*
 * Base DbParameter that stores every setting in internal fields and exposes internal getter and
 * setter helpers, which the derived parameter type calls from its property overrides. SetValue is
 * the core method: it may truncate byte arrays to the set size, and while no explicit DbType is
 * set it infers one from the value, wrapping streams and byte arrays in Blob. GetSize then reports
 * the recorded byte count, the explicit size or the value's own length, in that order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace fpp240k {
  public abstract class ParameterBase : DbParameter {
    internal System.Data.DbType dbType;
    internal ParameterDirection direction;
    internal bool sourceNullable;
    internal string parameterName;
    internal int size;
    /// <summary>
    /// Byte count of a byte[] that SetValue wrapped in a Blob; -1 when none was recorded.
    /// </summary>
    internal int actualSize;
    internal string sourceColumn;
    internal bool sourceColumnNullMapping;
    internal DataRowVersion sourceVersion;
    internal object parameterValue;
    /// <summary>
    /// True once a type has been set explicitly. While it is false, SetValue infers DbType again
    /// for every new value.
    /// </summary>
    internal bool hasDbType;

    public ParameterBase() {
      hasDbType = false;
      actualSize = -1;
    }

    internal System.Data.DbType GetDbType() {
      return dbType;
    }

    internal void SetDbType(System.Data.DbType value) {
      // A type given through this overload always counts as explicit.
      SetDbType(value, true);
    }

    internal void SetDbType(System.Data.DbType value, bool explicitType) {
      dbType = value;
      hasDbType = explicitType;
    }

    internal ParameterDirection GetDirection() {
      return direction;
    }

    internal void SetDirection(ParameterDirection value) {
      direction = value;
    }

    internal bool GetIsNullable() {
      return sourceNullable;
    }

    internal void SetIsNullable(bool value) {
      sourceNullable = value;
    }

    internal string GetParameterName() {
      return parameterName;
    }

    internal void SetParameterName(string value) {
      parameterName = value;
    }

    internal int GetSize() {
      // Example: a string value "abc" with size -1 gives 3, and a byte[10] wrapped by SetValue
      // gives 10 through actualSize. A null value with no size gives 0, as does a stream longer
      // than int.MaxValue.
      if (actualSize > -1)
        return actualSize;
      if (size != -1)
        return size;
      if (parameterValue is string)
        return ((string)parameterValue).Length;
      if (parameterValue is byte[])
        return ((byte[])parameterValue).Length;
      if ((parameterValue is Stream) && ((Stream)parameterValue).Length <= int.MaxValue)
        return (int)((Stream)parameterValue).Length;
      return 0;
    }

    internal void SetSize(int value) {
      size = value;
    }

    internal string GetSourceColumn() {
      return sourceColumn;
    }

    internal void SetSourceColumn(string value) {
      sourceColumn = value;
    }

    internal bool GetSourceColumnNullMapping() {
      return sourceColumnNullMapping;
    }

    internal void SetSourceColumnNullMapping(bool value) {
      sourceColumnNullMapping = value;
    }

    internal DataRowVersion GetSourceVersion() {
      return sourceVersion;
    }

    internal void SetSourceVersion(DataRowVersion value) {
      sourceVersion = value;
    }

    internal object GetValue() {
      return parameterValue;
    }

    internal bool HasDbType() {
      return hasDbType;
    }

    /// <summary>
    /// hasDbType is cleared too, so the type is inferred again from the next value.
    /// </summary>
    public override void ResetDbType() {
      dbType = System.Data.DbType.Object;
      hasDbType = false;
    }

    internal static bool IsParameter(string name) {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");
      // Only a leading '@' marks a name as a parameter.
      return name.StartsWith("@");
    }

    internal string GetBareName() {
      if (string.IsNullOrEmpty(ParameterName))
        return ParameterName;
      if (ParameterName[0] == '@')
        return ParameterName.Substring(1);
      return ParameterName;
    }

    internal void SetValue(object value) {
      // Cleared first so that a byte count from an earlier value cannot carry over into GetSize.
      actualSize = -1;
      if (size != -1 && value is byte[]) {
        byte[] bytes = (byte[])value;
        if (bytes.Length != size) {
          // Resizes to the smaller of size and length, so arrays are only ever truncated: size 4
          // with 6 bytes keeps the first 4, while size 8 with 6 bytes leaves all 6. Array.Resize
          // builds a new array, so the caller's array is not changed.
          Array.Resize<byte>(ref bytes, size < bytes.Length ? size : bytes.Length);
          value = bytes;
        }
      }
      parameterValue = value;
      if (!hasDbType) {
        // An inferred type stays non-explicit, so the next SetValue infers the type again.
        if (value == null) {
          dbType = System.Data.DbType.Object;
        } else if (value is Stream) {
          dbType = System.Data.DbType.Binary;
          parameterValue = new Blob((Stream)value);
        } else if (value is byte[]) {
          dbType = System.Data.DbType.Binary;
          parameterValue = new Blob(new MemoryStream((byte[])value));
          actualSize = ((byte[])value).Length;
        } else {
          dbType = DbTypeMapper.GetDbType(value.GetType());
        }
      } else if (dbType == System.Data.DbType.Binary) {
        if (value is byte[]) {
          parameterValue = new Blob(new MemoryStream((byte[])value));
          actualSize = ((byte[])value).Length;
        } else if (value is Stream) {
          parameterValue = new Blob((Stream)value);
        }
      }
    }
  }
}

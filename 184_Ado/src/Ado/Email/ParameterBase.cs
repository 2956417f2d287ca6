/*
 * Stores the state behind a DbParameter and supplies the accessors that EmailParameter's property
 * overrides forward to. AssignValue is the central step. It trims byte arrays to the declared size
 * and infers the DbType from the value unless a type was set explicitly. For binary values it
 * wraps streams and byte arrays in StreamValue. GetSize reports a size from a cached length, the
 * declared size, or the value itself, in that order of preference. The dbTypeExplicit flag is set
 * by SetDbType and cleared by ResetDbType, and it decides whether the next value assignment
 * re-infers the type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Ado.Email {
  #pragma warning disable 1591

  public abstract class ParameterBase : DbParameter {
    internal System.Data.DbType dbType;
    internal System.Data.ParameterDirection direction;
    internal bool isNullable;
    internal string parameterName;
    /// <summary>
    /// -1 means no declared size, and EmailParameter's constructors set it that way. The base
    /// constructor leaves it at 0, which AssignValue would treat as a limit of zero bytes.
    /// </summary>
    internal int declaredSize;
    /// <summary>
    /// -1 means nothing is cached. AssignValue resets it and, for byte arrays stored as binary,
    /// sets it to the stored array's length, since the value is then held as a StreamValue.
    /// </summary>
    internal int cachedSize;
    internal string sourceColumn;
    internal bool sourceColumnNullMapping;
    internal System.Data.DataRowVersion sourceVersion;
    internal object rawValue;
    /// <summary>
    /// When true, AssignValue keeps dbType as it is instead of inferring it from each new value.
    /// </summary>
    internal bool dbTypeExplicit;

    public ParameterBase() {
      dbTypeExplicit = false;
      cachedSize = -1;
    }

    internal System.Data.DbType GetDbType() {
      return dbType;
    }

    internal void SetDbType(System.Data.DbType value) {
      SetDbTypeAndFlag(value, true);
    }

    internal void SetDbTypeAndFlag(System.Data.DbType value, bool isExplicit) {
      dbType = value;
      dbTypeExplicit = isExplicit;
    }

    internal System.Data.ParameterDirection GetDirection() {
      return direction;
    }

    internal void SetDirection(System.Data.ParameterDirection value) {
      direction = value;
    }

    internal bool GetIsNullable() {
      return isNullable;
    }

    internal void SetIsNullable(bool value) {
      isNullable = value;
    }

    internal string GetParameterName() {
      return parameterName;
    }

    internal void SetParameterName(string value) {
      parameterName = value;
    }

    /// <summary>
    /// A cached length wins first. Next comes a declared size other than -1. Only then is the size
    /// derived from the value. For example, with no cache, a declared size of -1 and a value of
    /// "abcd", the result is 4 characters. Values that are not strings, byte arrays or streams give
    /// 0.
    /// </summary>
    internal int GetSize() {
      int result;
      if (0 <= cachedSize) {
        result = cachedSize;
      } else if (-1 == declaredSize) {
        if (rawValue is string) {
          result = ((string)rawValue).Length;
        } else if (rawValue is byte[]) {
          result = ((byte[])rawValue).Length;
        } else if (rawValue is System.IO.Stream) {
          // A stream longer than Int32.MaxValue cannot be reported as an int, so it falls through
          // to 0.
          if (((Stream)rawValue).Length <= System.Int32.MaxValue) {
            result = (int)((Stream)rawValue).Length;
            return result;
          }
          result = 0;
        } else {
          result = 0;
        }
      } else {
        result = declaredSize;
      }
      return result;
    }

    internal void SetSize(int value) {
      declaredSize = value;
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

    internal System.Data.DataRowVersion GetSourceVersion() {
      return sourceVersion;
    }

    internal void SetSourceVersion(System.Data.DataRowVersion value) {
      sourceVersion = value;
    }

    internal object GetValue() {
      return rawValue;
    }

    internal bool IsDbTypeExplicit() {
      return dbTypeExplicit;
    }

    override
    public void ResetDbType() {
      // Clears only the type and dbTypeExplicit, so the type is inferred again; declaredSize is
      // left as it was.
      dbType = System.Data.DbType.Object;
      dbTypeExplicit = false;
    }

    /// <summary>
    /// Null and empty names both throw ArgumentNullException instead of returning false.
    /// </summary>
    internal static bool HasAtPrefix(string name) {
      if (String.IsNullOrEmpty(name)) {
        throw new System.ArgumentNullException("name");
      }
      return name.StartsWith("@");
    }

    internal string GetNameWithoutPrefix() {
      string result;
      if (String.IsNullOrEmpty(this.ParameterName)) {
        result = this.ParameterName;
      } else if (this.ParameterName[0] == '@') {
        result = this.ParameterName.Substring(1);
      } else {
        result = this.ParameterName;
      }
      return result;
    }

    internal void AssignValue(object value) {
      // Cleared first so that a size cached from a previous byte array never applies to the new
      // value.
      cachedSize = -1;
      // Byte arrays are cut to the declared size. With a declared size of 4, a 6-byte array keeps
      // its first 4 bytes. A 2-byte array gives min(4, 2) = 2 and stays 2 bytes long, so shorter
      // arrays are never padded.
      if ((-1 != declaredSize) && (value != null) && (value is byte[])) {
        byte[] tmp8 = (byte[])value;
        if (tmp8.Length != declaredSize) {
          int tmpNumber2 = declaredSize;
          tmpNumber2 = (tmpNumber2 < tmp8.Length) ? tmpNumber2 : tmp8.Length;
          System.Array.Resize<byte>(ref tmp8, tmpNumber2);
          value = tmp8;
        }
      }
      rawValue = value;
      // While the type is not explicit, every assignment infers it again. Assigning a string and
      // then a byte array changes the type from the string's mapped type to Binary.
      if (!dbTypeExplicit) {
        if (value == null) {
          dbType = System.Data.DbType.Object;
        } else if (value is Stream) {
          dbType = System.Data.DbType.Binary;
          rawValue = new StreamValue((Stream)value);
        } else if (value is byte[]) {
          dbType = System.Data.DbType.Binary;
          rawValue = new StreamValue((System.IO.Stream)new MemoryStream((byte[])value));
          cachedSize = ((byte[])value).Length;
        } else {
          // Types other than null, Stream and byte[] are mapped from their CLR type by TypeMapper.
          dbType = TypeMapper.ToDbType(value.GetType());
        }
      } else if (dbType == System.Data.DbType.Binary) {
        if (value is byte[]) {
          rawValue = new StreamValue((System.IO.Stream)new MemoryStream((byte[])value));
          cachedSize = ((byte[])value).Length;
        } else if (value is System.IO.Stream) {
          rawValue = new StreamValue((System.IO.Stream)value);
        }
      }
    }
  }
}

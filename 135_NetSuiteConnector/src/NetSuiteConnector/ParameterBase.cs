/*
 * Keeps the state behind a DbParameter in internal fields and provides the Get and Set helpers
 * that the public parameter properties call. SetValue is the central step. When no type has been
 * set explicitly, it infers the DbType from the value. It wraps byte arrays and streams in a
 * StreamValue and records a byte array's length in CachedSize. GetSize reads that cache first. If
 * no fixed size is set, it works the size out from the value it holds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace NetSuiteConnector {
  public abstract class ParameterBase : DbParameter
  {
    internal DbType ValueDbType;

    internal ParameterDirection ParameterDirectionValue;

    internal bool NullableFlag;

    internal string NameValue;

    internal int SizeValue;

    /// <summary>
    /// Holds -1 when there is no cached size; SetValue sets it only when it wraps a byte array.
    /// </summary>
    internal int CachedSize;

    internal string SourceColumnName;
    
    internal bool SourceColumnNullFlag;

    internal DataRowVersion SourceVersionValue;

    /// <summary>
    /// After SetValue this can hold a StreamValue wrapper instead of the object the caller passed
    /// in, so Value does not always return the original byte array or stream.
    /// </summary>
    internal object ValueObject;

    /// <summary>
    /// When true, SetValue leaves ValueDbType alone and does not infer the type from the value.
    /// </summary>
    internal bool TypeExplicitFlag;

    //Default constructor
    public ParameterBase() {
      this.TypeExplicitFlag = false;
      // Starts with no cached size, so the first call to GetSize uses SizeValue or the value
      // itself.
      this.CachedSize = -1;
    }

    internal DbType GetDbType() {
      DbType dbType = this.ValueDbType;
      return dbType;
    }

    internal void SetDbType(DbType dbType) {
      SetDbTypeExplicit(dbType, true);
    }

    /// <summary>
    /// Sets the type and the explicit flag together; SetDbType always passes true, so assigning
    /// DbType turns off type inference.
    /// </summary>
    internal void SetDbTypeExplicit(DbType dbType, bool isRecognized) {
      this.ValueDbType = dbType;
      this.TypeExplicitFlag = isRecognized;
    }

    internal ParameterDirection GetDirection() {
      ParameterDirection direction = this.ParameterDirectionValue;
      return direction;
    }

    internal void SetDirection(ParameterDirection direction) {
      this.ParameterDirectionValue = direction;
    }

    internal bool GetIsNullable() {
      bool isNullable = this.NullableFlag;
      return isNullable;
    }

    internal void SetIsNullable(bool isNullable) {
      this.NullableFlag = isNullable;
    }

    internal string GetParameterName() {
      string parameterName = this.NameValue;
      return parameterName;
    }

    internal void SetParameterName(string parameterName) {
      this.NameValue = parameterName;
    }

    /// <summary>
    /// Order of lookup: the cached size first, then the length of the value when SizeValue is -1,
    /// and otherwise the fixed SizeValue; for example, SizeValue -1 with a string value "abcd"
    /// gives 4.
    /// </summary>
    internal int GetSize() {
      int dataSize;
      if (this.CachedSize > -1) {
        dataSize = CachedSize;
      }
      else if (this.SizeValue == -1) {
        if (this.ValueObject is String) {
          dataSize = ((String)this.ValueObject).Length;
        }
        else if (this.ValueObject is Byte[]) {
          dataSize = ((Byte[])this.ValueObject).Length;
        }
        else if (this.ValueObject is Stream) {
          // A stream longer than int.MaxValue cannot be shown as an int, so its size is reported
          // as 0.
          if (((Stream)this.ValueObject).Length <= (long)int.MaxValue) {
            dataSize = (int)((Stream)this.ValueObject).Length;
          }
          else {
            dataSize = 0;
          }
        }
        else {
          // A null value, or a value that is not a string, byte array or stream, gives a size of
          // 0.
          dataSize = 0;
        }
      }
      else {
        dataSize = this.SizeValue;
      }

      return dataSize;
    }

    internal void SetSize(int size) {
      this.SizeValue = size;
    }

    internal string GetSourceColumn() {
      string sourceColumn = this.SourceColumnName;
      return sourceColumn;
    }

    internal void SetSourceColumn(string source) {
      this.SourceColumnName = source;
    }

    internal bool GetSourceColumnNullMapping() {
      bool sourceColumnNullMapping = this.SourceColumnNullFlag;
      return sourceColumnNullMapping;
    }

    internal void SetSourceColumnNullMapping(bool isSourceColumnNullMapping) {
      this.SourceColumnNullFlag = isSourceColumnNullMapping;
    }

    internal DataRowVersion GetSourceVersion() {
      DataRowVersion sourceVersion = this.SourceVersionValue;
      return sourceVersion;
    }

    internal void SetSourceVersion(DataRowVersion sourceVersion) {
      this.SourceVersionValue = sourceVersion;
    }

    internal object GetValue() {
      object value = this.ValueObject;
      return value;
    }

    internal bool GetTypeExplicit() {
      bool isRecognized = this.TypeExplicitFlag;
      return isRecognized;
    }

    /// <summary>
    /// Returns the parameter to inferred typing, so the next SetValue works out the type again.
    /// </summary>
    public override void ResetDbType() {
      this.ValueDbType = DbType.Object;
      this.TypeExplicitFlag = false;
    }

    /// <summary>
    /// Only a leading '@' counts as a parameter name; a null or empty name throws
    /// ArgumentNullException instead of returning false.
    /// </summary>
    internal static bool IsParamName(string name) {
      if (String.IsNullOrEmpty(name)) {
        throw new ArgumentNullException("name");
      }
      bool b = name.StartsWith("@");
      return b;
    }

    internal string GetUnprefixedName() {
      string name;
      if (String.IsNullOrEmpty(this.ParameterName))
        name = this.ParameterName;
      else if (this.ParameterName[0] == '@')
        name = this.ParameterName.Substring(1);
      else
        name = this.ParameterName;
      return name;
    }

    internal void SetValue(object value) {
      // Any earlier cached size is cleared so that a stale byte count never outlives the value it
      // was taken from.
      this.CachedSize = -1;

      // With a fixed size set, a byte array is cut down to that size; for example, Size 4 with a
      // 10-byte array keeps the first 4 bytes, and a shorter array keeps its own length.
      if ((this.SizeValue != -1) && (value != null) && (value is byte[])) {
        byte[] byteValue = (byte[])value;
        if (this.SizeValue != byteValue.Length) {
          int result = (this.SizeValue < byteValue.Length) ? this.SizeValue : byteValue.Length;
          Array.Resize(ref byteValue, result);
          value = byteValue;
        }
      }
      this.ValueObject = value;
      // Without an explicit type, null maps to Object, streams and byte arrays map to Binary, and
      // any other type is looked up through TypeMapper.
      if (!this.TypeExplicitFlag) {
        if (value == null) {
          this.ValueDbType = DbType.Object;
        }
        else if (value is Stream) {
          this.ValueDbType = DbType.Binary;
          this.ValueObject = new StreamValue((Stream)value);
        }
        else if (value is Byte[]) {
          this.ValueDbType = DbType.Binary;
          this.ValueObject = new StreamValue(new MemoryStream((Byte[])value));
          // Takes the length from the array itself, which was already cut down above, so GetSize
          // can report it without reading the stream.
          this.CachedSize = ((Byte[])value).Length;
        }
        else {
          this.ValueDbType = TypeMapper.GetDbType( value.GetType() );
        }
      }
      else if (this.ValueDbType == DbType.Binary) {
        // With an explicit Binary type, values are wrapped the same way and a byte array's size
        // is cached.
        if (value is byte[]) {
          this.ValueObject = new StreamValue(new MemoryStream((byte[])value));
          this.CachedSize = ((byte[])value).Length;
        }
        else if (value is Stream) {
          this.ValueObject = new StreamValue((Stream)value);
        }
      }
    }
  }
}

/*
 * Holds the state behind a provider parameter and derives its type and size from the assigned
 * value. SetValue is the hub: it truncates byte arrays to an explicit size, infers the DbType
 * unless a caller fixed it, and wraps binary values in StreamValue, recording the original byte
 * length in valueSize. GetSize prefers that recorded length, then falls back to the explicit size,
 * and measures strings, arrays or streams when no size was set. The other get/set pairs are plain
 * field accessors used by the derived public properties.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
namespace ConnectionProperties {
  public abstract class ParameterBase : System.Data.Common.DbParameter {
    internal System.Data.DbType dbType;
    internal System.Data.ParameterDirection direction;
    internal bool isNullable;
    internal string parameterName;
    internal int size;
    /// <summary>
    /// Byte length of the last array passed through SetValue, or -1 when unknown; it keeps the
    /// length after the array is replaced by its stream wrapper.
    /// </summary>
    internal int valueSize;
    internal string sourceColumn;
    internal bool sourceColumnNullMapping;
    internal System.Data.DataRowVersion sourceVersion;
    internal object currentValue;
    /// <summary>
    /// True once a caller chose the type; SetValue then stops inferring DbType from values.
    /// </summary>
    internal bool dbTypeExplicit;
    public ParameterBase(){
      dbTypeExplicit = false;
      valueSize = -1;
    }
    internal System.Data.DbType GetDbType() {
      return dbType;
    }
    internal void SetDbTypeExplicit(System.Data.DbType value) {
      SetDbType(value, true);
    }
    internal void SetDbType(System.Data.DbType value, bool isExplicit) {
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
    internal int GetSize() {
      // Order matters: a recorded array length wins over size, and size -1 means no explicit size.
      // For example, new byte[10] with no size gives 10 and the string "abc" gives 3, while a
      // stream longer than int.MaxValue, or any other value, gives 0.
      if (-1 < valueSize) {
        return valueSize;
      } else if (-1 == this.size) {
        if (this.currentValue is string) {
          return ((string)this.currentValue).Length;
        } else if (this.currentValue is byte[]) {
          return ((byte[])this.currentValue).Length;
        } else if (this.currentValue is Stream) {
          if (((Stream)this.currentValue).Length <= int.MaxValue) {
            return (int)((Stream)this.currentValue).Length;
          }
          return 0;
        }
        return 0;
      }
      return this.size;
    }
    internal void SetSize(int value) {
      this.size = value;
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
      return this.currentValue;
    }
    internal bool IsDbTypeExplicit(){
      return dbTypeExplicit;
    }
    /// <summary>
    /// Resets only the type and its explicit flag, so the type is inferred again.
    /// </summary>
    public override void ResetDbType() {
      dbType = System.Data.DbType.Object;
      dbTypeExplicit = false;
    }
    internal static bool HasParameterPrefix(string str) {
      if (string.IsNullOrEmpty(str)) {
        // Null and empty both raise ArgumentNullException with the parameter name "name".
        throw new ArgumentNullException("name");
      }
      return str.StartsWith("@");
    }
    internal string GetNameWithoutPrefix(){
      string t;
      // Strips one leading '@' only, so "@@x" becomes "@x"; null or empty names come back
      // unchanged.
      if (string.IsNullOrEmpty(ParameterName)) {
        t = ParameterName;
      } else if ('@' == ParameterName[0]) {
        t = ParameterName.Substring(1);
      } else {
        t = ParameterName;
      }
      return t;
    }
    internal void SetValue(object value){
      valueSize = -1;
      // With an explicit size, a longer array is cut to that size: size 4 with 10 bytes leaves the
      // first 4 bytes in a new array. A shorter array keeps its length.
      if (-1 != this.size) {
        if ((null != value) && (value is byte[])) {
          byte[] buffer = (byte[])value;
          if (buffer.Length != this.size) {
            int len = (this.size < buffer.Length) ? this.size : buffer.Length;
            System.Array.Resize(ref buffer, len);
            value = buffer;
          }
        }
      }
      this.currentValue = value;
      if (!dbTypeExplicit) {
        if (null == value) {
          dbType = System.Data.DbType.Object;
        } else if (value is Stream) {
          dbType = System.Data.DbType.Binary;
          this.currentValue = new StreamValue((Stream)value);
        } else if (value is byte[]) {
          dbType = System.Data.DbType.Binary;
          this.currentValue = new StreamValue(new MemoryStream((byte[])value));
          valueSize = ((byte[])value).Length;
        } else {
          dbType = TypeMapper.U(value.GetType());
        }
      } else if (System.Data.DbType.Binary == dbType) {
        if (value is byte[]) {
          this.currentValue = new StreamValue(new MemoryStream((byte[])value));
          valueSize = ((byte[])value).Length;
        } else if (value is Stream) {
          this.currentValue = new StreamValue((Stream)value);
        }
      }
    }
  }
}

/*
 * Holds the state behind a DbParameter and the rules tying its value, type and size together.
 * SetValue is the center: it cuts a byte array to a set size, then wraps streams and byte arrays
 * in VAW. Unless a DbType was given explicitly, it also derives the type from the value. GetSize
 * answers from a recorded byte length first, then from an explicit size, then from the value
 * itself. Setting a DbType marks it fixed until ResetDbType clears the mark.
 */
namespace lordaro {
  using System;
  using System.Data;
  using System.Data.Common;
  using System.IO;

  public abstract class UR : System.Data.Common.DbParameter {
    #region Fields

    internal System.Data.DbType _dbType;

    internal System.Data.ParameterDirection _direction;

    internal bool _isNullable;

    internal string _parameterName;

    /// <summary>
    /// A value of -1 means no size was set, which makes GetSize fall back to the value.
    /// </summary>
    internal int _internalSize;

    /// <summary>
    /// Length of the last byte array stored as Binary through SetValue, or -1; SetValue resets it
    /// on each call.
    /// </summary>
    internal int _internalSizeMaxParameterSize;

    internal string _sourceColumn;

    internal bool SourceColumnNullMappingInternal;

    internal System.Data.DataRowVersion _sourceVersion;

    internal object _value;

    /// <summary>
    /// True once a DbType was given, which stops SetValue from deriving the type.
    /// </summary>
    internal bool VALUE_INFERRED;

    #endregion Fields

    #region Constructors

    public UR() : base () {
      VALUE_INFERRED = false;
      _internalSizeMaxParameterSize = -1;
    }

    #endregion Constructors

    #region Internal Members

    internal System.Data.DbType GetDbType() {
      return this._dbType;
    }

    /// <summary>
    /// Any type set through the public property counts as given, so later values keep it.
    /// </summary>
    internal void SetDbType(System.Data.DbType type) {
      SetDbType(type, true);
    }

    internal void SetDbType(System.Data.DbType type, bool inferred) {
      this._dbType = type;
      VALUE_INFERRED = inferred;
    }

    internal System.Data.ParameterDirection GetDirection() {
      return this._direction;
    }

    internal void SetDirection(System.Data.ParameterDirection value) {
      this._direction = value;
    }

    internal bool GetIsNullable() {
      return this._isNullable;
    }

    internal void SetIsNullable(bool value) {
      this._isNullable = value;
    }

    internal string GetParameterName() {
      return this._parameterName;
    }

    internal void SetParameterName(string value) {
      this._parameterName = value;
    }

    /// <summary>
    /// For example, with no size set and a value of "abc", the result is 3. After a 10-byte array
    /// is stored as Binary, the recorded 10 is returned even if Size is set afterwards, until the
    /// next SetValue. A stream longer than Int32.MaxValue, or any other kind of value, gives 0.
    /// </summary>
    internal int GetSize() {
      int sizeValue;
      if (0 <= _internalSizeMaxParameterSize) {
        sizeValue = _internalSizeMaxParameterSize;
      }
      else if (-1 == _internalSize) {
        if (Value is string)
          sizeValue = ((string) Value).Length;
        else if (Value is byte[])
          sizeValue = ((byte[]) Value).Length;
        else if ((Value is Stream) && (((Stream) Value).Length <= Int32.MaxValue))
          sizeValue = (int) ((Stream) Value).Length;
        else {
          sizeValue = 0;
        }
      }
      else {
        sizeValue = _internalSize;
      }
      return sizeValue;
    }

    internal void SetSize(int size) {
      _internalSize = size;
    }

    internal string GetSourceColumn() {
      return _sourceColumn;
    }

    internal void SetSourceColumn(string value) {
      _sourceColumn = value;
    }

    internal bool GetSourceColumnNullMapping() {
      return SourceColumnNullMappingInternal;
    }

    internal void SetSourceColumnNullMapping(bool value) {
      SourceColumnNullMappingInternal = value;
    }

    internal System.Data.DataRowVersion GetSourceVersion() {
      return _sourceVersion;
    }

    internal void SetSourceVersion(System.Data.DataRowVersion value) {
      _sourceVersion = value;
    }

    internal object GetValue() {
      return _value;
    }

    internal bool IsValueInferred()  {
      return VALUE_INFERRED;
    }
    /// <summary>
    /// Clearing the mark does not re-derive the type from the current value; that happens on the
    /// next assignment.
    /// </summary>
    public override void ResetDbType() {
      this._dbType = System.Data.DbType.Object;
      this.VALUE_INFERRED = false;
    }

    /// <summary>
    /// Throws for null or empty names, reporting the parameter name as "name".
    /// </summary>
    internal static bool IsParameterMarker(string parameterName) {
      bool result;
      if (string.IsNullOrEmpty(parameterName)){
        throw new ArgumentNullException("name");
      }
      result = parameterName.StartsWith("@");
      return result;
    }

    internal string AdjustPrefix() {
      string result;
      if (string.IsNullOrEmpty(this.ParameterName)) {
        result = this.ParameterName;
      }
      else if (this.ParameterName[0] == '@') {
        result = this.ParameterName.Substring(1);
      }
      else {
        result = this.ParameterName;
      }
      return result;
    }

    internal void SetValue(object value) {
      this._internalSizeMaxParameterSize = -1;

      // With a size set, a byte array of another length is cut to the smaller of the two. Size 4
      // and a 10-byte array keep the first 4 bytes, while size 10 and a 4-byte array leave it as
      // is. Array.Resize copies, so the caller's array is not changed.
      if (this._internalSize != -1) {
        if (value != null  &&  value is byte[]) {
          byte[] byteArrayValue = (byte[])value;
          if ((byteArrayValue.Length) != this._internalSize) {
            int trimSize = this._internalSize < byteArrayValue.Length ? this._internalSize : byteArrayValue.Length;
            Array.Resize<byte>(ref byteArrayValue, trimSize);

            value = byteArrayValue;
          }
        }
      }

      this._value = value;

      // Derived types are not marked as given, so each new value derives its type again. A byte
      // array is wrapped after trimming, so the recorded length is the trimmed one.
      if (!VALUE_INFERRED) {
        if (value == null) {
          this._dbType      = System.Data.DbType.Object;
        } else if (value is Stream) {
          this._dbType      = System.Data.DbType.Binary;
          this._value       = new VAW((Stream)value);
        } else if (value is byte[]) {
          this._dbType      = System.Data.DbType.Binary;
          this._value       = new VAW(new MemoryStream((byte[])value));
          this._internalSizeMaxParameterSize = ((byte[])value).Length;
        } else {
          this._dbType      = Jf.N(value.GetType());
        }
      }else {
        // With an explicit Binary type, byte arrays and streams are still wrapped, and a byte
        // array's size is kept; other values are stored unchanged.
        if ((this._dbType == System.Data.DbType.Binary) && (value is byte[])) {
          this._value = new VAW(new MemoryStream((byte[])value));
          this._internalSizeMaxParameterSize = ((byte[])value).Length;
        } else if ((this._dbType == System.Data.DbType.Binary) && (value is Stream)) {
          this._value = new VAW((Stream)value);
        }
      }
    }
    #endregion Internal Members
  }
}

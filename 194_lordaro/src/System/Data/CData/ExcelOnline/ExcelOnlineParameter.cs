/*
 * A parameter type whose constructors chain to one private constructor that sets defaults, then
 * assign type, size, source column or value through properties that forward to the UR base. Giving
 * a DbType fixes the type, so a value set later keeps that type instead of having one derived from
 * it. Setting only a value lets UR derive the type. Clone copies the stored fields directly,
 * bypassing those property rules.
 */
namespace System.Data.CData.ExcelOnline {
  using System;
  using System.Data;
  using System.Data.Common;

  public class ExcelOnlineParameter : lordaro.UR, ICloneable {
    #region Constructors

    public ExcelOnlineParameter() : this((string)null) {
    }

    public ExcelOnlineParameter(string name, DbType dbType) : this(name) {
      DbType               = dbType;
      VALUE_INFERRED       = true;
    }

    public ExcelOnlineParameter(string name, object value) : this(name) {
      Value                = value;
    }

    public ExcelOnlineParameter(string name, int value) : this(name) {
      Value                = value;
    }

    /// <summary>
    /// DbType is set before Value, so SetValue sees the type as fixed and does not replace it with
    /// one derived from the value.
    /// </summary>
    public ExcelOnlineParameter(string name, object value, DbType dbType) : this(name) {
      DbType               = dbType;
      VALUE_INFERRED       = true;
      Value                = value;
    }

    /// <summary>
    /// Size is stored before any value, so a byte array assigned later is cut to this size by
    /// SetValue.
    /// </summary>
    public ExcelOnlineParameter(string name, DbType dbType, int size) : this(name) {
      DbType               = dbType;
      VALUE_INFERRED       = true;
      Size                 = size;
    }

    public ExcelOnlineParameter(string name, DbType dbType, int size, string sourceColumn) : this(name) {
      DbType               = dbType;
      VALUE_INFERRED       = true;
      Size                 = size;
      SourceColumn         = sourceColumn;
    }    public ExcelOnlineParameter(string name, DbType dbType, string sourceColumn) : this(name) {
      DbType               = dbType;
      VALUE_INFERRED       = true;
      SourceColumn         = sourceColumn;
    }

    /// <summary>
    /// The UR constructor runs first and sets the recorded byte length to -1. Here a size of -1
    /// means GetSize derives the size from the value, and DbType.Object with VALUE_INFERRED false
    /// lets the first value decide the type.
    /// </summary>
    private ExcelOnlineParameter(string name) {
      _parameterName       = name;
      _value               = null;
      _sourceColumn        = null;
      _isNullable          = true;
      _sourceVersion       = DataRowVersion.Current;
      _direction           = ParameterDirection.Input;
      _dbType              = DbType.Object;
      VALUE_INFERRED       = false;
      _internalSize        = -1;//unset
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Throws ArgumentNullException for a null or empty name; otherwise returns true only when the
    /// name begins with '@'.
    /// </summary>
    public static bool IsParam(string name) {
      return IsParameterMarker(name);
    }

    #region ICloneable

    /// <summary>
    /// Fields are copied without going through SetValue, so the value object is shared rather than
    /// duplicated or rewrapped. Fields not copied here, such as the recorded byte length and the
    /// source column null mapping, keep the defaults of a new parameter.
    /// </summary>
    public virtual ExcelOnlineParameter Clone() {
      var clone            = new ExcelOnlineParameter(this._parameterName);
      clone._value         = _value;
      clone._sourceColumn  = _sourceColumn;
      clone._isNullable    = _isNullable;
      clone._sourceVersion = _sourceVersion;
      clone._direction     = _direction;
      clone._dbType        = _dbType;
      clone.VALUE_INFERRED = VALUE_INFERRED;
      clone._internalSize  = _internalSize;
      return clone;
    }

    object ICloneable.Clone() {
      return Clone();
    }

    #endregion ICloneable

    #endregion Methods

    public override System.Data.DbType DbType {
      get { return GetDbType(); }
      set { SetDbType(value); }
    }

    public override System.Data.ParameterDirection Direction {
      get { return GetDirection(); }
      set { SetDirection(value); }
    }

    public override bool IsNullable {
      get { return GetIsNullable(); }
      set { SetIsNullable(value); }
    }

    public override string ParameterName {
      get { return GetParameterName(); }
      set { SetParameterName(value); }
    }

    public override int Size {
      get { return GetSize(); }
      set { SetSize(value); }
    }

    public override string SourceColumn {
      get { return GetSourceColumn(); }
      set { SetSourceColumn(value); }
    }

    public override bool SourceColumnNullMapping {
      get { return GetSourceColumnNullMapping(); }
      set { SetSourceColumnNullMapping(value); }
    }

    public override System.Data.DataRowVersion SourceVersion {
      get { return GetSourceVersion(); }
      set { SetSourceVersion(value); }
    }

    public override object Value {
      get { return GetValue(); }
      set { SetValue(value); }
    }

  }
}

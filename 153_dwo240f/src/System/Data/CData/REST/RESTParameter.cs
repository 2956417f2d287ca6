/*
 * Provides the public REST parameter type. Every public constructor chains to the private one,
 * which sets the defaults: Input direction, Current row version, nullable, DbType.Object and size
 * -1. The public constructor then applies its own type, size, source column or value. Giving a
 * type marks it as set by the user, which stops SetValue from inferring the type later. The
 * overridden DbParameter properties forward to the base class accessors.
 */
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.REST {
  public class RESTParameter: dwo240f.RESTParameterBase, ICloneable {

    public RESTParameter() : this(null){}

    /// <summary>
    /// Setting the flag together with the type keeps this type fixed when a value is assigned
    /// later.
    /// </summary>
    public RESTParameter(string name, DbType dbType) : this(name){
      _dbType = dbType;
      _dbTypeSetByUser = true;
    }

    /// <summary>
    /// The flag is still false here, so SetValue infers the type from the value: for example, a
    /// byte array becomes DbType.Binary.
    /// </summary>
    public RESTParameter(string name, object value) : this(name){
      SetValue(value);
    }

    public RESTParameter(string name, int value) : this(name){
      SetValue(value);
    }

    /// <summary>
    /// The type and flag are set before SetValue because SetValue decides on wrapping from them.
    /// For example, DbType.Binary with a Stream value wraps the stream.
    /// </summary>
    public RESTParameter(string name, object value, DbType dbType) : this(name){
      _dbType = dbType;
      _dbTypeSetByUser = true;
      SetValue(value);
    }

    public RESTParameter(string name, DbType dbType, int size) : this(name){
      _dbType = dbType;
      _dbTypeSetByUser = true;
      _size = size;
    }

    public RESTParameter(string name, DbType dbType, int size, string sourceColumn) : this(name){
      _dbType = dbType;
      _dbTypeSetByUser = true;
      _size = size;
      _sourceColumn = sourceColumn;
    }

    public RESTParameter(string name, DbType dbType, string sourceColumn) : this(name){
      _dbType = dbType;
      _dbTypeSetByUser = true;
      _sourceColumn = sourceColumn;
    }
    
    /// <summary>
    /// A size of -1 means no explicit size; GetSize then derives the size from the value.
    /// </summary>
    private RESTParameter(string name) {
      _parameterName = name;
      _value = null;
      _sourceColumn = null;
      _isNullable = true;
      _sourceVersion = System.Data.DataRowVersion.Current;
      _direction = System.Data.ParameterDirection.Input;
      _dbType = System.Data.DbType.Object;
      _dbTypeSetByUser = false;
      _size = -1;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null or empty name; returns true only when the name
    /// starts with "@".
    /// </summary>
    public static bool IsParam(string name) {
      return dwo240f.RESTParameterBase.IsParameterName(name);
    }

    /// <summary>
    /// The clone begins with the private constructor's defaults and then copies the listed fields.
    /// The _value reference is shared, so a wrapped stream is shared by the original and the clone.
    /// </summary>
    public virtual RESTParameter Clone() {
      RESTParameter clone = new RESTParameter(_parameterName);
      clone._value = _value;
      clone._sourceColumn = _sourceColumn;
      clone._isNullable = _isNullable;
      clone._sourceVersion = _sourceVersion;
      clone._direction = _direction;
      clone._dbType = _dbType;
      clone._dbTypeSetByUser = _dbTypeSetByUser;
      clone._size = _size;
      return clone;
    }
    
    #region ICloneable Members
    
    object ICloneable.Clone() {
      return this.Clone();
    }
    
    #endregion
    
    #region DbParameter Members

    public override DbType DbType {
      get { return GetDbType(); }
      set { SetDbType(value); }
    }

    public override ParameterDirection Direction {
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

    public override DataRowVersion SourceVersion {
      get { return GetSourceVersion(); }
      set { SetSourceVersion(value); }
    }

    public override object Value {
      get { return GetValue(); }
      set { SetValue(value); }
    }

    #endregion
    
  }
}

/*
 * Parameter type whose public constructors all chain to one private constructor that sets the
 * defaults and then apply their own arguments. Any constructor that is given a DbType marks it
 * explicit before calling SetValue, so the inherited value logic keeps that type instead of
 * inferring one. The public properties forward to the getter and setter helpers on ParameterBase.
 * Clone copies the fields into a fresh instance built by the same private constructor.
 */
using System;
using System.Data;
using System.Data.Common;

using fpp240k;

namespace System.Data.CData.PostgreSQL {
  public class PostgreSQLParameter : ParameterBase, ICloneable {
    public PostgreSQLParameter() : this((string)null) {
    }

    public PostgreSQLParameter(string name, DbType dbType)
      : this(name) {
        this.dbType = dbType;
        this.hasDbType = true;
    }
    
    public PostgreSQLParameter(string name, object value)
      : this(name) {
        this.SetValue(value);
    }

    /// <summary>
    /// Without this overload, a literal 0 would bind to the DbType constructor, because C# converts
    /// a constant zero to any enum. An int argument matches this overload exactly, so 0 is treated
    /// as a value.
    /// </summary>
    public PostgreSQLParameter(string name, int value)
      : this(name) {
        this.SetValue(value);
    }

    public PostgreSQLParameter(string name, object value, DbType dbType)
      : this(name) {
        // The type is set and marked explicit before SetValue runs. For example, with
        // DbType.String and a byte[] value, the array is stored as is. If the type were set
        // afterwards, inference would already have wrapped the array in a Blob.
        this.dbType = dbType;
        this.hasDbType = true;
        this.SetValue(value);
    }

    public PostgreSQLParameter(string name, DbType dbType, int size)
      : this(name) {
        this.dbType = dbType;
        this.hasDbType = true;
        this.size = size;
    }

    public PostgreSQLParameter(string name, DbType dbType, int size, string sourceColumn)
      : this(name) {
        this.dbType = dbType;
        this.hasDbType = true;
        this.size = size;
        this.sourceColumn = sourceColumn;
    }

    public PostgreSQLParameter(string name, DbType dbType, string sourceColumn)
      : this(name) {
        this.dbType = dbType;
        this.hasDbType = true;
        this.sourceColumn = sourceColumn;
    }

    private PostgreSQLParameter(string name) {
      this.parameterName = name;
      this.parameterValue = null;
      this.sourceColumn = null;
      this.sourceNullable = true;
      this.sourceVersion = DataRowVersion.Current;
      this.direction = ParameterDirection.Input;
      this.dbType = DbType.Object;
      this.hasDbType = false;
      // A size of -1 means none was given, and GetSize then falls back to the value's own length.
      this.size = -1;
    }
    
    /// <summary>
    /// Throws ArgumentNullException for a null or empty name; otherwise returns true only when the
    /// name starts with '@'.
    /// </summary>
    public static bool IsParam(string name) {
      return IsParameter(name);
    }

    public virtual PostgreSQLParameter Clone() {
      // Fields are copied directly rather than through the properties, so the hasDbType flag
      // carries over as it is. The value is copied by reference, so a Blob and its stream are
      // shared with the original.
      PostgreSQLParameter parameter = new PostgreSQLParameter(this.parameterName);
      parameter.parameterValue = this.parameterValue;
      parameter.sourceColumn = this.sourceColumn;
      parameter.sourceNullable = this.sourceNullable;
      parameter.sourceVersion = this.sourceVersion;
      parameter.direction = this.direction;
      parameter.dbType = this.dbType;
      parameter.hasDbType = this.hasDbType;
      parameter.size = this.size;
      return parameter;
    }

    object ICloneable.Clone() {
      return this.Clone();
    }

    public override DbType DbType {
      get { return this.GetDbType(); }
      set { this.SetDbType(value); }
    }

    public override ParameterDirection Direction {
      get { return this.GetDirection(); }
      set { this.SetDirection(value); }
    }

    public override Boolean IsNullable {
      get { return this.GetIsNullable(); }
      set { this.SetIsNullable(value); }
    }

    public override String ParameterName {
      get { return this.GetParameterName(); }
      set { this.SetParameterName(value); }
    }

    public override Int32 Size {
      get { return this.GetSize(); }
      set { this.SetSize(value); }
    }

    public override String SourceColumn {
      get { return this.GetSourceColumn(); }
      set { this.SetSourceColumn(value); }
    }

    public override Boolean SourceColumnNullMapping {
      get { return this.GetSourceColumnNullMapping(); }
      set { this.SetSourceColumnNullMapping(value); }
    }

    public override DataRowVersion SourceVersion {
      get { return this.GetSourceVersion(); }
      set { this.SetSourceVersion(value); }
    }

    public override object Value {
      get { return this.GetValue(); }
      set { this.SetValue(value); }
    }
  }
}

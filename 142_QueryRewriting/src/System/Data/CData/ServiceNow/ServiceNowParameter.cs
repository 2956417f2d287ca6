using System;
using System.Data.Common;
using System.Data;
using QueryRewriting;

namespace System.Data.CData.ServiceNow {
  /// <summary>
  /// Represents a parameter to a ServiceNowCommand.
  /// </summary>
  public class ServiceNowParameter : ParameterBase, ICloneable {

    /// <summary>
    /// Creates a new ServiceNowParameter.
    /// </summary>
    public ServiceNowParameter()
      : this(null) {
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name and data type.
    /// </summary>
    public ServiceNowParameter(string name, DbType dbType)
      : this(name) {
      // Marks the type as explicit, so SetValue will not infer the type from later values.
      this.ParamDbType = dbType;
      this.DbTypeExplicit = true;
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name and value.
    /// </summary>
    public ServiceNowParameter(string name, object value)
      : this(name) {
        // The type is not explicit here, so SetValue infers it from the value and wraps a byte[]
        // or Stream value.
        base.SetValue(value);
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name and value.
    /// </summary>
    public ServiceNowParameter(string name, int value)
      : this(name) {
      base.SetValue(value);
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name, data type and value.
    /// </summary>
    public ServiceNowParameter(string name, object value, DbType dbType)
      : this(name) {
      // The type is set before the value so that SetValue sees it as explicit: it neither infers a
      // type nor replaces it, and it wraps binary data only when the type is Binary.
      this.ParamDbType = dbType; this.DbTypeExplicit = true;
      base.SetValue(value);
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name, data type and size.
    /// </summary>
    public ServiceNowParameter(string name, DbType dbType, int size)
      : this(name) {
      this.ParamDbType = dbType; this.DbTypeExplicit = true;
      // With a size other than -1, any byte[] value set later is cut down to this many bytes.
      this.SizeValue = size;
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name, data type, size and source column.
    /// </summary>
    public ServiceNowParameter(string name, DbType dbType, int size, string sourceColumn)
      : this(name) {
      this.ParamDbType = dbType; this.DbTypeExplicit = true;
      this.SizeValue = size;
      this.SourceColumnName = sourceColumn;
    }

    /// <summary>
    /// Creates a new ServiceNowParameter with the named name, data type and source column.
    /// </summary>
    public ServiceNowParameter(string name, DbType dbType, string sourceColumn)
      : this(name) {
      this.ParamDbType = dbType; this.DbTypeExplicit = true;
      this.SourceColumnName = sourceColumn;
    }

    /// <summary>
    /// All public constructors pass through here to get the defaults: an input parameter, nullable,
    /// Current row version, type Object, not explicit, and size -1 meaning no fixed size.
    /// </summary>
    private ServiceNowParameter(string name) {
      this.ParamName = name;
      this.ValueObject = null;
      this.SourceColumnName = null;
      this.IsNullableValue = true;
      this.RowVersion = System.Data.DataRowVersion.Current;
      this.ParamDirection = System.Data.ParameterDirection.Input;
      this.ParamDbType = System.Data.DbType.Object;
      this.DbTypeExplicit = false;
      this.SizeValue = -1;
    }

    /// <summary>
    /// Tests whether the supplied name starts with the parameter prefix character. The name must not be null or empty.
    /// </summary>
    public static bool IsParam(string name) {
      return ParameterBase.HasParamPrefix(name);
    }

    /// <summary>
    /// Returns a clone of this ServiceNowParameter
    /// </summary>
    public virtual ServiceNowParameter Clone() {
      // Copies the fields one by one into a new parameter; ValueObject is the same reference, so a
      // wrapped stream is shared with the clone.
      ServiceNowParameter p = new ServiceNowParameter(ParamName);
      p.ValueObject = this.ValueObject;
      p.SourceColumnName = this.SourceColumnName;
      p.IsNullableValue = this.IsNullableValue;
      p.RowVersion = this.RowVersion;
      p.ParamDirection = this.ParamDirection;
      p.ParamDbType = this.ParamDbType;
      p.DbTypeExplicit = this.DbTypeExplicit;
      p.SizeValue = this.SizeValue;
      return p;
    }

    object ICloneable.Clone() {
      return Clone();
    }

    /// <summary>
    /// Gets or sets the data type of the field. 
    /// </summary>
    public override DbType DbType {
      get { return GetDbType(); }
      set { SetDbType(value); }
    }

    /// <summary>
    /// Indicates whether the parameter is input-only, output-only, bidirectional, 
    /// or a stored procedure return value parameter. 
    /// </summary>
    public override ParameterDirection Direction {
      get { return GetDirection(); }
      set { SetDirection(value); }
    }

    /// <summary>
    /// Indicates whether the parameter is nullable or not. 
    /// </summary>
    public override bool IsNullable {
      get { return GetIsNullable(); }
      set { SetIsNullable(value); }
    }

    /// <summary>
    /// Gets or sets the name of the ServiceNowParameter. 
    /// </summary>
    public override string ParameterName {
      get { return GetParamName(); }
      set { SetParamName(value); }
    }

    /// <summary>
    /// Gets or sets the maximum size in bytes of the data within the column. 
    /// </summary>
    public override int Size {
      get { return GetSize(); }
      set { SetSize(value); }
    }

    /// <summary>
    /// Gets or sets the source column name when copying this parameter value. 
    /// </summary>
    public override string SourceColumn {
      get { return GetSourceColumn(); }
      set { SetSourceColumn(value); }
    }

    /// <summary>
    /// Sets or gets a value which indicates whether the source column is nullable. 
    /// </summary>
    public override bool SourceColumnNullMapping {
      get { return GetSourceColumnNullMapping(); }
      set { SetSourceColumnNullMapping(value); }
    }

    /// <summary>
    /// Gets or sets the version of DataRow used when copying values to the DataSource. 
    /// </summary>
    public override DataRowVersion SourceVersion {
      get { return GetSourceVersion(); }
      set { SetSourceVersion(value); }
    }

    /// <summary>
    /// Gets or sets the value of the query parameter.
    /// </summary>
    public override object Value {
      get { return GetValue(); }
      set {
        SetValue(value);
      }
    }


  }
}

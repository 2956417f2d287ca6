/*
 * Concrete parameter type for the provider. Every public constructor chains to a private one that
 * sets defaults: input direction, nullable, current row version, Object type not explicit and size
 * -1. Each public constructor then sets the explicit type, size, source column or value. The
 * public properties forward to the base helpers, so assigning DbType marks the type explicit and
 * assigning Value runs the base inference and wrapping.
 */
using System.Data;
using System.Data.Common;
namespace System.Data.CData.OracleSalesCloud {
  public class OracleSalesCloudParameter : ConnectionProperties.ParameterBase, ICloneable {
    public OracleSalesCloudParameter() : this(null) {
    }
    public OracleSalesCloudParameter(string name, DbType dbType) : this(name) {
      this.dbType = dbType;
      this.dbTypeExplicit = true;
    }
    public OracleSalesCloudParameter(string name, object value) : this(name) {
      this.SetValue(value);
    }
    /// <summary>
    /// Boxing to object sends the int through SetValue, so its type is inferred like any other
    /// value.
    /// </summary>
    public OracleSalesCloudParameter(string name, int value) : this(name) {
      this.SetValue((object)value);
    }
    
    /// <summary>
    /// The type is fixed before SetValue runs, so a Binary type wraps the value and inference is
    /// skipped.
    /// </summary>
    public OracleSalesCloudParameter(string name, object value, DbType dbType) : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      SetValue(value);
    }
    public OracleSalesCloudParameter(string name, DbType dbType, int size) : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      this.size = size;
    }
    
    public OracleSalesCloudParameter(string name, DbType dbType, int size, string sourceColumn) : this (name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      this.size = size;
      this.sourceColumn = sourceColumn;
    }
    
    public OracleSalesCloudParameter(string name, DbType dbType, string sourceColumn) : this(name) {
      this.dbType = dbType;
      dbTypeExplicit = true;
      this.sourceColumn = sourceColumn;
    }
    private OracleSalesCloudParameter(string name) {
      parameterName = name;
      currentValue = null;
      sourceColumn = null;
      isNullable = true;
      sourceVersion = DataRowVersion.Current;
      direction = ParameterDirection.Input;
      dbType = System.Data.DbType.Object;
      dbTypeExplicit = false;
      size = -1;
    }
    
    /// <summary>
    /// Throws ArgumentNullException for a null or empty name; otherwise tests for a leading '@'.
    /// </summary>
    public static bool IsParam(string name) {
      return ConnectionProperties.ParameterBase.HasParameterPrefix(name);
    }
    public virtual OracleSalesCloudParameter Clone() {
      // Starts from the name constructor and copies the fields listed. The value object itself is
      // shared, not duplicated, so a wrapped stream is used by both parameters.
      OracleSalesCloudParameter clone = new OracleSalesCloudParameter(parameterName);
      clone.currentValue = currentValue;
      clone.sourceColumn = sourceColumn;
      clone.isNullable = isNullable;
      clone.sourceVersion = sourceVersion;
      clone.direction = direction;
      clone.dbType = dbType;
      clone.dbTypeExplicit = dbTypeExplicit;
      clone.size = size;
      return clone;
    }
    
    object ICloneable.Clone() {
      return this.Clone();
    }
    
    /// <summary>
    /// Setting goes through SetDbTypeExplicit, so values assigned later no longer change the type
    /// unless ResetDbType clears the flag.
    /// </summary>
    public override DbType DbType {
      get {
        return GetDbType();
      }
      set {
        SetDbTypeExplicit(value);
      }
    }
    
    public override ParameterDirection Direction {
      get {
        return GetDirection();
      }
      set {
        SetDirection(value);
      }
    }
    
    public override bool IsNullable {
      get {
        return GetIsNullable();
      }
      set {
        SetIsNullable(value);
      }
    }
    
    public override string ParameterName {
      get {
        return GetParameterName();
      }
      set {
        SetParameterName(value);
      }
    }

    /// <summary>
    /// Reads through GetSize, so the result can differ from what was set: a recorded array length
    /// overrides it.
    /// </summary>
    public override int Size {
      get {
        return GetSize();
      }
      set {
        SetSize(value);
      }
    }
    
    public override string SourceColumn {
      get {
        return GetSourceColumn();
      }
      set {
        SetSourceColumn(value);
      }
    }
    
    public override bool SourceColumnNullMapping {
      get {
        return GetSourceColumnNullMapping();
      }
      set {
        SetSourceColumnNullMapping(value);
      }
    }
    
    public override DataRowVersion SourceVersion {
      get {
        return GetSourceVersion();
      }
      set {
        SetSourceVersion(value);
      }
    }

    public override object Value {
      get {
        return GetValue();
      }
      set {
        SetValue(value);
      }
    }
  }
}

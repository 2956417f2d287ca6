/*
 * Implements the NetSuite ADO.NET parameter on top of ParameterBase. Every public constructor
 * chains to a private one that sets the defaults: input direction, nullable, current row version,
 * Object type with inference, and size -1. Constructors that take a DbType set the explicit flag
 * before any value is assigned, so SetValue keeps that type. The overridden DbParameter properties
 * simply call the base Get and Set helpers.
 */
using System;
using System.Data;
using System.Data.Common;
using NetSuiteConnector;

namespace System.Data.CData.NetSuite {
  public class NetSuiteParameter : ParameterBase, ICloneable {
    public NetSuiteParameter()
      : this((string)null) {
    }

    /// <summary>
    /// Marks the type as explicit, so later values assigned to Value are not used to infer a
    /// different DbType.
    /// </summary>
    public NetSuiteParameter(string name, DbType dbType)
      : this(name) {
      ValueDbType = dbType;
      TypeExplicitFlag = true;
    }

    public NetSuiteParameter(string name, object value)
      : this(name) {
      // Goes through the Value setter, so the DbType is inferred from the value and byte arrays or
      // streams are wrapped.
      Value = value;
    }
  
    public NetSuiteParameter(string name, int value)
      : this(name) {
      Value = value;
    }

    public NetSuiteParameter(string name, object value, DbType dbType)
      : this(name) {
      // The type is set before Value on purpose; for example, Binary with a byte array is wrapped
      // without inference, while a string keeps the chosen type.
      ValueDbType = dbType;
      TypeExplicitFlag = true;
      Value = value;
    }

    public NetSuiteParameter(string name, DbType dbType, int size)
      : this(name) {
      ValueDbType = dbType;
      TypeExplicitFlag = true;
      // The size is written straight into the field, so it limits byte arrays assigned to Value
      // from now on.
      SizeValue = size;
    }

    public NetSuiteParameter(string name, DbType dbType, int size, string sourceColumn)
      : this(name) {
      ValueDbType = dbType;
      TypeExplicitFlag = true;
      SizeValue = size;
      SourceColumnName = sourceColumn;
    }

    public NetSuiteParameter(string name, DbType dbType, string sourceColumn)
      : this(name) {
      ValueDbType = dbType;
      TypeExplicitFlag = true;
      SourceColumnName = sourceColumn;
    }

    /// <summary>
    /// Sets the defaults that every public constructor starts from; SizeValue -1 means the size is
    /// taken from the value.
    /// </summary>
    private NetSuiteParameter(string name)
      : base() {
      NameValue = name;
      ValueObject = null;
      SourceColumnName = null;
      NullableFlag = true;
      SourceVersionValue = System.Data.DataRowVersion.Current;
      ParameterDirectionValue = System.Data.ParameterDirection.Input;

      ValueDbType = DbType.Object;
      TypeExplicitFlag = false;
      SizeValue = -1;
    }

    public static bool IsParam(string name) {
      return IsParamName(name);
    }

    /// <summary>
    /// The clone shares the same value object reference, not a copy of it, and it starts with no
    /// cached size because CachedSize is not copied.
    /// </summary>
    public virtual NetSuiteParameter Clone() {
      NetSuiteParameter clone = new NetSuiteParameter(NameValue);
      clone.ValueObject = ValueObject;
      clone.SourceColumnName = SourceColumnName;
      clone.NullableFlag = NullableFlag;
      clone.SourceVersionValue = SourceVersionValue;
      clone.ParameterDirectionValue = ParameterDirectionValue;

      clone.ValueDbType = ValueDbType;
      clone.TypeExplicitFlag = TypeExplicitFlag;

      clone.SizeValue = SizeValue;

      return clone;
    }

    object ICloneable.Clone() {
      return Clone();
    }    

    /// <summary>
    /// Setting DbType here goes through SetDbType, which also marks the type as explicit.
    /// </summary>
    public override DbType DbType {
      get {
        return GetDbType();
      }

      set {
        SetDbType(value);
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
    /// Reads the cached size, the fixed size or the length of the value, in that order, as worked
    /// out by GetSize.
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

    /// <summary>
    /// The getter can return a StreamValue wrapper in place of an assigned byte array or stream.
    /// </summary>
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

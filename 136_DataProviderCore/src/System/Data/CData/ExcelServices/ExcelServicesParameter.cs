using System.Data;
using System.Data.Common;
using System.Data.CData.ExcelServices;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using DataProviderCore;

namespace System.Data.CData.ExcelServices {
  /// <summary>
  /// Represents a parameter to a <see cref="ExcelServicesCommand" /> and optionally, its mapping to <see cref="DataSet" /> columns.
  /// </summary>
  public class ExcelServicesParameter : ParameterBase, ICloneable
  {
    /// <summary>
    /// The cast picks the private name-only constructor, which sets every default.
    /// </summary>
    public ExcelServicesParameter() : this((string) null)
    {
    }

    public ExcelServicesParameter(string name, DbType dbType) : this(name)
    {
      // Setting DbType here marks the type as explicit, so later values do not change it.
      this.DbType = dbType;
    }

    public ExcelServicesParameter(string name, object value) : this(name)
    {
      this.Value = value;
    }

    public ExcelServicesParameter(string name, int value) : this(name)
    {
      this.Value = value;
    }

    public ExcelServicesParameter(string name, object value, DbType dbType) : this(name)
    {
      // The type is set before the value so that the value does not infer the type and binary
      // values are wrapped under the chosen type.
      this.DbType = dbType;
      this.Value = value;
    }

    public ExcelServicesParameter(string name, DbType dbType, int size) : this(name)
    {
      this.DbType = dbType;
      // The size is set after the type and before any value, so a later byte array value is cut to
      // it.
      Size = size;
    }

    public ExcelServicesParameter(string name, DbType dbType, int size, string sourceColumn) : this(name)
    {
      this.DbType = dbType;
      Size = size;
      SourceColumn = sourceColumn;
    }

    public ExcelServicesParameter(string name, DbType dbType, string sourceColumn) : this(name)
    {
      this.DbType = dbType;
      SourceColumn = sourceColumn;
    }

    private ExcelServicesParameter(string name)
    {
      ParameterName = name;
      // The value is set before Size moves from 0 to -1. With a null value the size check does
      // nothing, and the type inference is cleared again two lines below.
      Value = null;
      SourceColumn = null;
      IsNullable = true;
      SourceVersion = DataRowVersion.Current;
      Direction = ParameterDirection.Input;
      ParamDbType = DbType.Object;
      ValueSetFlag = false;
      // -1 means no explicit size, so the size falls back to the value's length.
      Size = -1;
    }

    // indicates if the name is param prefixed.
    public static bool IsParam(string name)
    {
      // Null or empty names throw ArgumentNullException rather than returning false.
      return HasAtPrefix(name);
    }

    /// <summary>
    /// Creates a new instance of a <see cref="ExcelServicesParameter" /> object.
    /// </summary>
    /// <returns>A <see cref="ExcelServicesParameter" /> object that is a copy of the current instance.</returns>
    public virtual ExcelServicesParameter Clone()
    {
      // The private constructor gives the clone default settings, which the fields copied below
      // then replace.
      var clone = new ExcelServicesParameter(ParamName);
      // The stored value is shared, not copied, so a cloned stream value is the same object in
      // both parameters.
      clone.StoredValue = StoredValue;
      clone.SourceColumn = SourceColumn;
      clone.IsNullable = IsNullable;
      clone.SourceVersion = SourceVersion;
      clone.Direction = Direction;
      clone.ParamDbType = ParamDbType;
      clone.ValueSetFlag = ValueSetFlag;
      // The cached size is not copied, so a clone of a byte array parameter reports its explicit
      // size or falls back to the value's length.
      clone.ExplicitSize = ExplicitSize;
      return clone;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>
    /// Gets or sets the <see cref="DbType" /> of the parameter.
    /// </summary>
    public override DbType DbType
    {
      get
      {
        return GetDbType();
      }
      set
      {
        SetDbType(value);
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="ParameterDirection" /> of the parameter.
    /// </summary>
    public override ParameterDirection Direction
    {
      get
      {
        return GetDirection();
      }
      set
      {
        SetDirection(value);
      }
    }

    /// <summary>
    /// Gets or sets a <see cref="Boolean" /> value that indicates whether the parameter accepts <b>null</b> values.
    /// </summary>
    public override bool IsNullable
    {
      get
      {
        return GetNullable();
      }
      set
      {
        SetNullable(value);
      }
    }

    /// <summary>
    /// Gets or sets the name of the <see cref="ExcelServicesParameter" />.
    /// </summary>
    public override string ParameterName
    {
      get
      {
        return GetParamName();
      }
      set
      {
        SetParamName(value);
      }
    }

    /// <summary>
    /// Gets or sets the maximum size, in bytes, of the data within the column.
    /// </summary>
    public override int Size
    {
      get
      {
        return GetSize();
      }
      set
      {
        SetSize(value);
      }
    }

    /// <summary>
    /// Gets or sets the name of the source column mapped to the <see cref="DataSet" /> and used for loading or returning the <b>Value</b>.
    /// </summary>
    public override string SourceColumn
    {
      get
      {
        return GetSourceColumn();
      }
      set
      {
        SetSourceColumn(value);
      }
    }

    /// <summary>
    /// Gets or sets a <see cref="Boolean" /> value that indicates whether the source column is nullable. This allows <see cref="DbCommandBuilder" /> to correctly generate Update statements for nullable columns.
    /// </summary>
    public override bool SourceColumnNullMapping
    {
      get
      {
        return GetSourceNullMapping();
      }
      set
      {
        SetSourceNullMapping(value);
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="DataRowVersion" /> to use when loading <see cref="Value" />.
    /// </summary>
    public override DataRowVersion SourceVersion
    {
      get
      {
        return GetRowVersion();
      }
      set
      {
        SetRowVersion(value);
      }
    }

    /// <summary>
    /// Gets or sets the value of the parameter.
    /// </summary>
    public override object Value
    {
      get
      {
        return GetValue();
      }
      set
      {
        SetValue(value);
      }
    }
  }
}

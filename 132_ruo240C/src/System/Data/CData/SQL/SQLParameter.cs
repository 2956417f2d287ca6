using System;
using System.Drawing;
using System.Data;

namespace System.Data.CData.SQL
{
  /// <summary>
  /// Represents a parameter to a SQLCommand, and optionally, its mapping to data set columns; 
  /// and overrides the Parameter object.
  /// </summary>
  public class SQLParameter : App.Connection.ParameterBase, ICloneable
  {
    /// <summary>
    /// Procedure parameter, initialized to be Input by default
    /// </summary>
    public SQLParameter() : this((string)null)
    {
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name specified, 
    /// and the data type.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="dbType"> DbType of the parameter. </param>
    public SQLParameter(string name, DbType dbType)
      : this(name)
    {
      // Marking the type explicit keeps later Value assignments from replacing it with a type
      // inferred from the value.
      this.ParamDbType = dbType;
      this.TypeSetExplicitly = true;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name specified, 
    /// and the value of the new SQLParameter.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="value"> SQLParameter value. </param>
    public SQLParameter(string name, object value)
      : this(name)
    {
      // The type is not marked explicit here, so SetRawValue infers the DbType from the value. A
      // null value gives DbType.Object.
      this.Value = value;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name specified, 
    /// and the value of the new SQLParameter.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="value"> SQLParameter value. </param>
    public SQLParameter(string name, int value)
      : this(name)
    {
      // The int is boxed, and its DbType is inferred from System.Int32 just as in the object
      // overload.
      this.Value = value;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name specified, 
    /// the type of data, and the value of the new SQLParameter.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="value"> SQLParameter value. </param>
    /// <param name="dbType"> DbType of the parameter. </param>
    public SQLParameter(string name, object value, DbType dbType)
      : this(name)
    {
      // Type and flag must be set before Value, so that SetRawValue sees an explicit type and
      // keeps it. With Binary, this order also makes SetRawValue wrap a byte array or stream.
      this.ParamDbType = dbType;
      this.TypeSetExplicitly = true;
      this.Value = value;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name, 
    /// the type of data, and the length of the parameter.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="dbType"> DbType of the parameter. </param>
    /// <param name="size"> parameter size. </param>
    public SQLParameter(string name, DbType dbType, int size)
      : this(name)
    {
      this.ParamDbType = dbType;
      this.TypeSetExplicitly = true;
      // Size must be set before any Value assignment to take effect on byte arrays. SetRawValue
      // trims arrays longer than Size, and setting Size afterwards trims nothing already stored.
      this.Size = size;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name, DbType, 
    /// Length, and source column name.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="dbType"> DbType of the parameter.</param>
    /// <param name="size"> parameter size. </param>
    /// <param name="sourceColumn"> parameter source column name. </param>
    public SQLParameter(string name, DbType dbType, int size, string sourceColumn)
      : this(name)
    {
      this.ParamDbType = dbType;
      this.TypeSetExplicitly = true;
      this.Size = size;
      this.SourceColumn = sourceColumn;
    }

    /// <summary>
    /// Creates a new instance of a SQLParameter class with the parameter name, DbType, 
    /// and source column name.
    /// </summary>
    /// <param name="name"> parameter name. </param>
    /// <param name="dbType"> DbType of the parameter.</param>
    /// <param name="sourceColumn"> parameter source column name. </param>
    public SQLParameter(string name, DbType dbType, string sourceColumn)
      : this(name)
    {
      this.ParamDbType = dbType;
      this.TypeSetExplicitly = true;
      this.SourceColumn = sourceColumn;
    }

    /// <summary>
    /// Every public constructor chains here, so these are the defaults any overload starts from.
    /// </summary>
    private SQLParameter(string name) : base()
    {
      NameText = name;
      RawValue = null;
      SourceColumnName = null;
      NullableFlag = true;
      VersionValue = DataRowVersion.Current;
      ParamDirection = ParameterDirection.Input;
      ParamDbType = DbType.Object;
      TypeSetExplicitly = false;
      // -1 makes GetSize derive the length from the value instead.
      SizeValue = -1; // Length not explicitly set.
    }

    /// <summary>
    /// Checks whether the name is a param name or not
    /// </summary>
    public static bool IsParam(string name)
    {
      bool tA = App.Connection.ParameterBase.IsParamName(name);
      return tA;
    }

    /// <summary>
    /// Create a clone of the SQLParameter.   This method is identical
    /// to Clone() except that the return type is specific to this Data
    /// Provider.
    /// </summary>
    /// <returns>A new copy of the SQLParameter</returns>
    public virtual SQLParameter Clone()
    {
      // Fields are copied directly, bypassing the setters, so the clone repeats no type inference,
      // truncation or wrapping. RawValue is copied by reference: both parameters hold the same
      // value object, such as the same stream wrapper.
      SQLParameter tA = new SQLParameter(NameText);
      tA.RawValue = this.RawValue;
      tA.SourceColumnName = this.SourceColumnName;
      tA.NullableFlag = this.NullableFlag;
      tA.VersionValue = this.VersionValue;
      tA.ParamDirection = this.ParamDirection;
      tA.ParamDbType = this.ParamDbType;
      tA.TypeSetExplicitly = this.TypeSetExplicitly;
      tA.SizeValue = this.SizeValue;
      SQLParameter tU = tA;
      return tU;
    }

    /// <summary>
    /// ICloneable callers get the same typed clone as Clone().
    /// </summary>
    object ICloneable.Clone()
    {
      object tA = this.Clone();
      return tA;
    }

    #region properties

    /// <summary>
    /// Sets or gets DbType of the parameter
    /// </summary>
    public override DbType DbType
    {
      get
      {
        DbType tA = base.GetDbType();
        return tA;
      }
      set
      {
        // Assigning DbType through this property always marks the type explicit. Values assigned
        // later are then no longer used to infer it.
        base.SetDbType(value);
      }
    }

    /// <summary>
    /// Sets or gets the direction of the parameter 
    /// </summary>
    public override ParameterDirection Direction
    {
      get
      {
        ParameterDirection tA = base.GetDirection();
        return tA;
      }
      set
      {
        base.SetDirection(value);
      }
    }

    /// <summary>
    /// Sets or gets a value indicating whether the parameter accepts null values
    /// </summary>
    public override bool IsNullable
    {
      get
      {
        bool tA = base.GetNullable();
        return tA;
      }
      set
      {
        base.SetNullable(value);
      }
    }

    /// <summary>
    /// Sets or gets the name of the parameter
    /// </summary>
    public override string ParameterName
    {
      get
      {
        string tA = base.GetName();
        return tA;
      }
      set
      {
        base.SetName(value);
      }
    }

    /// <summary>
    /// Sets or gets the maximum size of the parameter
    /// </summary>
    public override int Size
    {
      get
      {
        // See GetSize for the order: a cached size first, then an explicit size, then a length
        // taken from the value.
        int tA = base.GetSize();
        return tA;
      }
      set
      {
        base.SetSize(value);
      }
    }

    /// <summary>
    /// Sets or gets the source column of the parameter
    /// </summary>
    public override string SourceColumn
    {
      get
      {
        string tA = base.GetSourceColumn();
        return tA;
      }
      set
      {
        base.SetSourceColumn(value);
      }
    }

    /// <summary>
    /// Sets or gets a value indicating whether the source column is nullable
    /// </summary>
    public override bool SourceColumnNullMapping
    {
      get
      {
        bool tA = base.GetSourceColumnNullMapping();
        return tA;
      }
      set
      {
        base.SetSourceColumnNullMapping(value);
      }
    }

    /// <summary>
    /// Sets or gets the version of the parameter value
    /// </summary>
    public override DataRowVersion SourceVersion
    {
      get
      {
        DataRowVersion tA = base.GetSourceVersion();
        return tA;
      }
      set
      {
        base.SetSourceVersion(value);
      }
    }

    /// <summary>
    /// Sets or gets value of the parameter
    /// </summary>
    public override object Value
    {
      get
      {
        object tA = base.GetRawValue();
        return tA;
      }
      set
      {
        // SetRawValue may trim a byte array or replace the value with a StreamBlob. The getter can
        // therefore return a different object from the one assigned.
        base.SetRawValue(value);
      }
    }
    #endregion  
  }
}

using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace App.Connection
{
  /// <summary>
  /// Generic DbParameter abstract class
  /// </summary>
  public abstract class ParameterBase : DbParameter
  {
    /// <summary>
    /// These fields are internal so the parameter constructors and Clone can set them directly
    /// without triggering the setter logic.
    /// </summary>
    internal DbType ParamDbType;
    internal ParameterDirection ParamDirection;
    internal bool NullableFlag;
    internal string NameText;
    internal int SizeValue;
    internal int CachedSize;
    internal string SourceColumnName;
    internal bool MappingFlag;
    internal DataRowVersion VersionValue;
    internal object RawValue;
    internal bool TypeSetExplicitly;

    /// <summary>
    /// Public constructor.
    /// </summary>
    public ParameterBase()
    {
      TypeSetExplicitly = false;
      // -1 means no cached size, so GetSize falls back to SizeValue or the value's length.
      CachedSize = -1;
    }

    /// <summary>
    /// Returns the DbType of the parameter
    /// </summary>
    /// <returns></returns>
    internal System.Data.DbType GetDbType()
    {
      System.Data.DbType tA = this.ParamDbType;
      return tA;
    }

    /// <summary>
    /// The SQLParameter.DbType property override
    /// </summary>
    /// <param name="value">DbType of the Parameter Object</param>
    internal void SetDbType(System.Data.DbType value)
    {
      // A type set this way always counts as explicit. Only SetDbTypeExplicit can store a type
      // without that flag.
      SetDbTypeExplicit(value, true);
    }

    /// <summary>
    /// Sets the dbtype of the parameter Object and whether it was set explicitly
    /// </summary>
    /// <param name="value">DbType of the parameter</param>
    /// <param name="isExplicit">Whether the type was set explicitly</param>
    internal void SetDbTypeExplicit(System.Data.DbType value, bool isExplicit)
    {
      this.ParamDbType = value;
      TypeSetExplicitly = isExplicit;
    }

    /// <summary>
    /// Returns the Direction of the parameter Object
    /// </summary>
    /// <returns></returns>
    internal System.Data.ParameterDirection GetDirection()
    {
      System.Data.ParameterDirection tA = ParamDirection;
      return tA;
    }

    /// <summary>
    /// Sets the Direction of the Parameter Object
    /// </summary>
    /// <param name="value">The direction of the parameter Object</param>
    internal void SetDirection(System.Data.ParameterDirection value)
    {
      ParamDirection = value;
    }

    /// <summary>
    /// Returns the nullable status of the parameter Object
    /// </summary>
    /// <returns></returns>
    internal bool GetNullable()
    {
      bool tA = NullableFlag;
      return tA;
    }

    /// <summary>
    /// Sets the nullable status of the parameter object
    /// </summary>
    /// <param name="value">The nullable status of the parameter object</param>
    internal void SetNullable(bool value)
    {
      NullableFlag = value;
    }

    /// <summary>
    /// Returns the parameter name of the Parameter Object
    /// </summary>
    /// <returns></returns>
    internal string GetName()
    {
      string tA = NameText;
      return tA;
    }

    /// <summary>
    /// Sets the name of the parameter object
    /// </summary>
    /// <param name="value">The name of the parameter object</param>
    internal void SetName(string value)
    {
      NameText = value;
    }

    /// <summary>
    /// Returns the size of the parameter object or the length of the parameter value
    /// depends on the condition
    /// </summary>
    /// <returns></returns>
    internal int GetSize()
    {
      int tA;
      // A cached size wins even over an explicit SizeValue. SetSize does not clear the cache; only
      // SetRawValue does.
      if (CachedSize > -1)
      {
        tA = CachedSize;
      }
      else if (SizeValue == -1)
      {
        if (RawValue is string)
        {
          // Counts UTF-16 characters, not bytes. For example, "abcd" gives 4.
          tA = ((string)RawValue).Length;
        }
        else if (RawValue is byte[])
        {
          tA = ((byte[])RawValue).Length;
        }
        else if (RawValue is System.IO.Stream && ((System.IO.Stream)RawValue).Length <= int.MaxValue)
        {
          tA = (int)((System.IO.Stream)RawValue).Length;
        }
        else
        {
          // Null, DBNull and every other type give 0 when no size was set.
          tA = 0;
        }
      }
      else
      {
        tA = SizeValue;
      }
      return tA;
    }

    /// <summary>
    /// Sets the size of the parameter object
    /// </summary>
    /// <param name="value">Set the size occupied by the parameter Object</param>
    internal void SetSize(int value)
    {
      SizeValue = value;
    }

    /// <summary>
    /// Returns the name of the source column of the parameter
    /// </summary>
    /// <returns></returns>
    internal string GetSourceColumn()
    {
      string tA = SourceColumnName;
      return tA;
    }

    /// <summary>
    /// Sets the name of the source column of the parameter
    /// </summary>
    /// <param name="value">Set the name of the source column of the parameter</param>
    internal void SetSourceColumn(string value)
    {
      SourceColumnName = value;
    }

    /// <summary>
    /// Returns if the column from the Datatable is nullable
    /// </summary>
    /// <returns></returns>
    internal bool GetSourceColumnNullMapping()
    {
      bool tA = MappingFlag;
      return tA;
    }

    /// <summary>
    /// Sets if the source column from the Datatable is nullable
    /// </summary>
    /// <param name="value">The nullable status of the source column from the Datatable</param>
    internal void SetSourceColumnNullMapping(bool value)
    {
      MappingFlag = value;
    }

    /// <summary>
    /// Returns the source version of the parameter
    /// </summary>
    /// <returns></returns>
    internal System.Data.DataRowVersion GetSourceVersion()
    {
      System.Data.DataRowVersion tA = this.VersionValue;
      return tA;
    }

    /// <summary>
    /// Sets the source version of the parameter object
    /// </summary>
    /// <param name="value">The source version of the parameter object</param>
    internal void SetSourceVersion(System.Data.DataRowVersion value)
    {
      VersionValue = value;
    }

    /// <summary>
    /// Returns the parameter value
    /// </summary>
    /// <returns></returns>
    internal object GetRawValue()
    {
      object tA = RawValue;
      return tA;
    }

    /// <summary>
    /// Returns whether the DbType was set explicitly
    /// </summary>
    /// <returns></returns>
    internal bool IsTypeSetExplicitly()
    {
      bool tA = TypeSetExplicitly;
      return tA;
    }

    /// <summary>
    /// Resets the DbType to object parameter
    /// </summary>
    public override void ResetDbType()
    {
      // Only the type and its explicit flag are cleared.
      this.ParamDbType = DbType.Object;
      TypeSetExplicitly = false;
    }

    /// <summary>
    /// Checks if the string represents a param name or not
    /// </summary>
    /// <param name="name">String to check if it is a param</param>
    /// <returns>True if it is a param,else false</returns>
    /// <exception cref="System.ArgumentNullException"></exception>
    internal static bool IsParamName(string name)
    {
      bool tA;

      // An empty string throws ArgumentNullException as well as null.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name");
      }

      // Only a leading '@' marks a parameter name.
      tA = name.StartsWith("@");
      return tA;
    }

    /// <summary>
    /// Returns the parameter name
    /// </summary>
    /// <returns></returns>
    internal string GetCleanName()
    {
      string tA;
      // Null or empty names are returned unchanged. Only one leading '@' is removed: "@id" gives
      // "id", and "@@x" gives "@x".
      if (string.IsNullOrEmpty(this.ParameterName))
      {
        tA = ParameterName;
      }
      else if (ParameterName[0] == '@')
      {
        tA = ParameterName.Substring(1);
      }
      else
      {
        tA = ParameterName;
      }
      return tA;
    }

    /// <summary>
    /// Sets the parameter value
    /// </summary>
    /// <param name="value">Setter of the parameter value</param>
    internal void SetRawValue(object value)
    {
      // The cache is cleared first, so a size cached for the previous value never outlives it.
      CachedSize = -1; // This forces a recalculation of size in the Size property.

      // With an explicit size, only arrays longer than it are cut. SizeValue 4 and 10 bytes keep
      // the first 4 in a new array, and the caller's array is left untouched. A negative SizeValue
      // other than -1 makes Array.Resize throw ArgumentOutOfRangeException.
      if (SizeValue != -1 && value != null && value is byte[])
      {
        byte[] _byteVal = (byte[])value;
        if (_byteVal.Length != SizeValue)
        {
          int _copySize = SizeValue < _byteVal.Length ? SizeValue : _byteVal.Length;
          Array.Resize(ref _byteVal, _copySize);
          value = _byteVal;
        }
      }
      // This is stored before the type checks. The branches below may replace it with a
      // StreamBlob.
      RawValue = value;
      if (!TypeSetExplicitly)
      {
        // Only a true null maps to Object. DBNull.Value goes through TypeMapper.
        if (value == null)
        {
          this.ParamDbType = System.Data.DbType.Object;
        }
        else if (value is System.IO.Stream)
        {
          this.ParamDbType = DbType.Binary;
          RawValue = new StreamBlob((System.IO.Stream)value);
        }
        else if (value is byte[])
        {
          this.ParamDbType = DbType.Binary;
          RawValue = new StreamBlob(new MemoryStream((byte[])value));
          // The cached size is the array length after any trimming above. For example, 10 bytes
          // with SizeValue 4 caches 4.
          CachedSize = ((byte[])value).Length;
        }
        else
        {
          this.ParamDbType = TypeMapper.ToDbType(value.GetType());
        }
      }
      else
      {
        // Under an explicit Binary type, byte arrays and streams are wrapped the same way, and a
        // byte array's size is cached. Other explicit types keep the value exactly as assigned.
        if (this.ParamDbType == System.Data.DbType.Binary)
        {
          if (value is byte[])
          {
            RawValue = new StreamBlob(new MemoryStream((byte[])value));
            CachedSize = ((byte[])value).Length;
          }
          else if (value is Stream)
          {
            RawValue = new StreamBlob((System.IO.Stream)value);
          }
        }
      }
    }

  }
}
